/*
 * Destroys its game object on Awake when DestroyOnAwake is set. When DoNotDestroyOnLoad is set, it
 * instead marks the object, and with recursively also each ancestor, to survive scene loads.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
    public bool DoNotDestroyOnLoad;
    public bool DestroyOnAwake = true;
    public bool recursively;

    void Awake()
    {
        if (DestroyOnAwake)
            GameObject.Destroy(gameObject);

        if(DoNotDestroyOnLoad)
            DNDOL(transform);
    }

    void DNDOL(Transform t)
    {
        // Ancestors are marked first, from the root down.
        if(t.parent != null && recursively)
        DNDOL(t.parent);

        DontDestroyOnLoad(t.gameObject);
    }

    void Destroy()
    {
        GameObject.Destroy(gameObject);
    }
}
