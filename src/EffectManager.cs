using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows effects from pooled copies of the prefabs in Resources/Effects. An effect is keyed by a
/// PhysicMaterial (a surface's impact, fire sparks, an explosion, a hole, a launcher grenade) and
/// its prefab has the material's name. A shown copy faces the given direction under the given
/// parent and goes back to the pool when its lifetime is over.
/// </summary>
public class EffectManager : Singleton<EffectManager>
{
    private const string LogPrefix = "EffectManager ";

    public string EffectsFolder = "Effects";

    private class ShownEffect
    {
        public GameObject Effect;
        public string Key;
    }

    private Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
    private Dictionary<string, List<GameObject>> Pool = new Dictionary<string, List<GameObject>>();
    private List<ShownEffect> Shown = new List<ShownEffect>();

    void Awake()
    {
        InitOnAwake();
    }

    protected override void InitOnAwake()
    {
        Debug.Log(LogPrefix + "Effects from Resources/" + EffectsFolder);
    }

    /// <summary>
    /// Shows the effect named like key at position, facing direction, under parent (the pool when
    /// null) for lifetime seconds; a null key or a missing prefab shows nothing and gives null.
    /// </summary>
    public GameObject InstantiateEffect(PhysicMaterial key, Vector3 position, Vector3 direction, Transform parent = null, float lifetime = 3.0f)
    {
        if (key == null)
        {
            return null;
        }
        GameObject prefab = GetPrefab(key.name);
        if (prefab == null)
        {
            return null;
        }
        Quaternion rotation = direction.sqrMagnitude > Mathf.Epsilon ? Quaternion.LookRotation(direction) : prefab.transform.rotation;
        GameObject effect = TakeFromPool(key.name);
        if (effect == null)
        {
            // A new copy wakes where it is shown, so its OnEnable (a grenade's throw) starts there.
            effect = (GameObject)Instantiate(prefab, position, rotation);
            effect.name = key.name;
            effect.transform.SetParent(parent != null ? parent : transform);
            if (!effect.activeSelf)
            {
                effect.SetActive(true);
            }
        }
        else
        {
            effect.transform.SetParent(parent != null ? parent : transform);
            effect.transform.position = position;
            effect.transform.rotation = rotation;
            effect.SetActive(true);
        }
        ShownEffect shown = new ShownEffect();
        shown.Effect = effect;
        shown.Key = key.name;
        Shown.Add(shown);
        StartCoroutine(PutBackLater(shown, lifetime));
        return effect;
    }

    /// <summary>
    /// Every shown effect goes back to the pool at once.
    /// </summary>
    public void PutAllBack()
    {
        Debug.Log(LogPrefix + "All effects back to pool");
        StopAllCoroutines();
        // Putting one back may show another (a grenade explodes when disabled), which then goes
        // back too.
        while (Shown.Count > 0)
        {
            PutBack(Shown[0]);
        }
    }

    private IEnumerator PutBackLater(ShownEffect shown, float lifetime)
    {
        yield return new WaitForSeconds(lifetime);
        PutBack(shown);
    }

    private void PutBack(ShownEffect shown)
    {
        if (!Shown.Remove(shown))
        {
            return;
        }
        // Gone with a destroyed parent.
        if (shown.Effect == null)
        {
            return;
        }
        shown.Effect.SetActive(false);
        shown.Effect.transform.SetParent(transform);
        GetPool(shown.Key).Add(shown.Effect);
    }

    private GameObject TakeFromPool(string key)
    {
        List<GameObject> pool = GetPool(key);
        pool.RemoveAll(query => query == null);
        if (pool.Count == 0)
        {
            return null;
        }
        GameObject effect = pool[0];
        pool.RemoveAt(0);
        return effect;
    }

    private List<GameObject> GetPool(string key)
    {
        List<GameObject> pool;
        if (!Pool.TryGetValue(key, out pool))
        {
            pool = new List<GameObject>();
            Pool[key] = pool;
        }
        return pool;
    }

    /// <summary>
    /// Loaded once per name; a missing prefab is reported once.
    /// </summary>
    private GameObject GetPrefab(string key)
    {
        GameObject prefab;
        if (!Prefabs.TryGetValue(key, out prefab))
        {
            prefab = Resources.Load(EffectsFolder + "/" + key) as GameObject;
            if (prefab == null)
            {
                Debug.LogWarning(LogPrefix + "No effect " + EffectsFolder + "/" + key);
            }
            Prefabs[key] = prefab;
        }
        return prefab;
    }
}
