using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawn area that queues itself with the RespawnManager while something is inside its trigger.
/// </summary>
public class SpawnPont : MonoBehaviour
{
    public float DistanceFromStart;
    public float Hardness;
    public int _spawned;

    public List<AI_Agent_Enemy> Spawned = new List<AI_Agent_Enemy>();
    public bool SpawnDoctor = true;
    public bool SpawnWorker = true;
    public bool SpawnOffice = true;
    public bool SpawnSport = true;
    public bool SpawnMilitary = true;
    public bool SpawnCivillian = true;
    public bool SpawnPolice = true;
    public int spawnlimit = 2;
    public int spawned
    {
        get
        {
            return _spawned;
        }
        set
        {
            // Going over spawnlimit hands everything spawned here to the despawn queue, which
            // lowers the count just stored.
            _spawned = value;
            if (value > spawnlimit)
            {
                Despawn();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Singleton<RespawnManager>.GetInstance().AddSpawnQueue(this);
    }

    void OnTriggerExit(Collider other)
    {
        Singleton<RespawnManager>.GetInstance().SpawnQueue.Remove(this);
        Despawn();
    }

    void Despawn()
    {
        if (Spawned.Count > 0)
        {
            Singleton<RespawnManager>.GetInstance().DespawnQueue.AddRange(Spawned);
            int count = Spawned.Count;
            // The list is handed on and cleared before the count is set back through the property,
            // so a count still over the limit finds nothing left to despawn.
            Spawned.Clear();
            spawned -= count;
        }
    }
}
