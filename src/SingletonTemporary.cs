/*
 * Performs the same lookup as Singleton for a MonoBehaviour type T: it finds an instance, trims
 * the scene down to one, or creates a new one. It omits DontDestroyOnLoad, so the instance goes
 * away with its scene. Awake has no init hook and reports duplicates as warnings.
 */
using UnityEngine;
using System.Threading;

public class SingletonTemporary<T> : MonoBehaviour where T: MonoBehaviour
{
	private const string LogPrefix = "<color=magenta>SingletonTemporary</color> ";

	protected static T _instance;

	#region Thread safe singleton pattern
	private static object _lock = new object();
	private static bool applicationIsQuitting = false;

	public static T GetInstance()
	{   
		if (applicationIsQuitting) {
			return null;
		}

		lock (_lock)
		{
			// Unity's null comparison is true for a destroyed object, so an instance lost with its
			// scene is replaced by a fresh lookup here.
			if (_instance == null)
			{
				T[] _FoundInstances = FindObjectsOfType(typeof(T)) as T[];
				if (_FoundInstances.Length > 1)
				{

					_instance = _FoundInstances[0];
					_instance.gameObject.name = "(self singleton temp)" + typeof(T);
					for(int _i = 1; _i < _FoundInstances.Length; _i++)
					{
						GameObject.Destroy(_FoundInstances[_i].gameObject);
						Debug.Log(LogPrefix + _FoundInstances[_i].gameObject.name + " destroyed");
					}
				}

				if (_FoundInstances.Length == 1)
				{
					_instance = _FoundInstances[0];
					_instance.gameObject.name = "(self singleton temp)" + typeof(T);            
				}

				if (_FoundInstances.Length == 0)
				{
					CreateSingleton();
				}
			}
			return _instance;
		}
	}

	private static void CreateSingleton()
	{
		GameObject _singleton = new GameObject();
		_instance = _singleton.AddComponent<T>();
		_singleton.name = "(singleton temp) " + typeof(T);


		Debug.Log(LogPrefix + "Create singleton " + typeof(T), _instance);
	}

	void Awake()
	{
		if (_instance == null) {
			Debug.Log(LogPrefix + "Assign singleton temp at Awake() " + GetInstance());
		}             

		if (FindObjectsOfType(typeof(T)).Length > 1){
			Debug.LogWarning(LogPrefix + "Another active Singleton instance of " + typeof(T) + " already exist - destroy object" + GetInstanceID());
			// Only a copy other than the kept instance destroys itself.
			if (_instance != this)
				Destroy(gameObject);
		}
	}

	void OnApplicationQuit()
	{
		applicationIsQuitting = true;
	}
	#endregion
}
