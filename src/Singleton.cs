/*
 * Gives each MonoBehaviour type T one persistent instance through GetInstance. On the first call
 * it finds the scene's instances of T, keeps the first and destroys any extras; when there are
 * none, it creates a new GameObject carrying T. It also marks the kept object to survive scene
 * loads. Awake runs InitOnAwake when no instance was set yet, and destroys a duplicate that isn't
 * the kept one. After OnApplicationQuit, GetInstance returns null.
 */
using UnityEngine;
using System.Threading;

/// !IMPORTANT Add Awake() method to all your singeltons and call InitOnAwake() in it

public class Singleton<T> : MonoBehaviour where T: MonoBehaviour
{
	private const string LogPrefix = "<color=magenta>Singleton</color> ";

	/// <summary>
	/// Static fields in a generic class are per closed type, so each T has its own instance, lock
	/// and quit flag.
	/// </summary>
	protected static T _instance;

	#region Thread safe singleton pattern
	private static object _lock = new object();
	private static bool applicationIsQuitting = false;

	public static T GetInstance()
	{   
		if (applicationIsQuitting)
			return null;

		lock (_lock)
		{
			if (_instance == null)
			{
				T[] _FoundInstances = FindObjectsOfType(typeof(T)) as T[];
				if (_FoundInstances.Length > 1)
				{

					_instance = _FoundInstances[0];
					_instance.gameObject.name = "(self singleton)" + typeof(T);
					for(int _i = 1; _i < _FoundInstances.Length; _i++)
					{
						GameObject.Destroy(_FoundInstances[_i].gameObject);
						Debug.Log(LogPrefix + _FoundInstances[_i].gameObject.name + " destroyed");
					}
				}

				if (_FoundInstances.Length == 1)
				{
					_instance = _FoundInstances[0];
					_instance.gameObject.name = "(self singleton)" + typeof(T);            
				}

				if (_FoundInstances.Length == 0)
				{
					CreateSingleton();
				}
			}
			// Runs on every access, for a found instance and a created one alike.
			DontDestroyOnLoad(_instance.gameObject);

			return _instance;
		}
	}

	private static void CreateSingleton()
	{
		GameObject _singleton = new GameObject();
		_instance = _singleton.AddComponent<T>();
		_singleton.name = "(singleton) " + typeof(T);


		Debug.Log(LogPrefix + "Create singleton " + typeof(T), _instance);
	}

	void Awake()
	{
		if (_instance == null)
		{
			Debug.Log(LogPrefix + "Assign singleton at Awake() " + GetInstance());
			InitOnAwake();
		}             

		if (FindObjectsOfType(typeof(T)).Length > 1)
		{
			Debug.Log(LogPrefix + "Another active Singleton instance of " + typeof(T) + " already exist - destroy object" + GetInstanceID());
			if (_instance != this)
				Destroy(gameObject);
		}
	}

	protected virtual void InitOnAwake() {}

	void OnApplicationQuit()
	{
		applicationIsQuitting = true;
	}
	#endregion


}
