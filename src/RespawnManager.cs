/*
 * Keeps a pool of pre-built enemy instances and places them at spawn points around the player.
 * Init loads the assets in the Resources folder "New" and builds a fixed number of scaled,
 * initialised copies of each. It shuffles these into EnemiesPool. Spawning takes an instance out
 * of that list and activates it, and PutBack deactivates it and lists it again. StartSpawn runs
 * two coroutines: one works through SpawnQueue, spawning while under MaxActiveEnemies and now and
 * then bursting extra enemies, and the other returns queued enemies to the pool when their AI
 * state allows. Arenamode is read by both daemons and every spawn; it lifts per-point limits,
 * recycles queue entries and is copied onto each spawned enemy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RespawnManager : Singleton<RespawnManager>
{
    /// <summary>
    /// One prefab and how many copies GeneratePool builds from it; entries loaded from Resources
    /// get DefaultPoolSize as Count.
    /// </summary>
    [Serializable]
    public class Enemy
    {
        public string Name;
        public GameObject EnemyObject;
        public int Count;

        public Enemy(string name, GameObject go, int count)
        {
            Name = name;
            EnemyObject = go;
            Count = count;
        }
    }

    [Header("Pool")]
    public List<Enemy> Enemies = new List<Enemy>();
    /// <summary>
    /// Copies built per loaded prefab: 5 when the GraphicsOptimizer reports low memory, otherwise
    /// 10, so 6 prefabs give a pool of 30 or 60 instances.
    /// </summary>
    readonly int DefaultPoolSize = Singleton<GraphicsOptimizer>.GetInstance().hasLowMemory ? 5 : 10;
    
    /// <summary>
    /// Instances available to spawn; spawning removes from it and PutBack adds to it, so
    /// TotalPoolSize minus its count is the number out in the world.
    /// </summary>
    [HideInInspector]
    public List<GameObject> EnemiesPool = new List<GameObject>();
    public bool Arenamode;
    bool Burst;
    /// <summary>
    /// Cap on enemies out of the pool at once; the daemon spawns only while EnemiesPool.Count
    /// exceeds TotalPoolSize minus this value.
    /// </summary>
    public int MaxActiveEnemies = Singleton<GraphicsOptimizer>.GetInstance().isLimitSkinnedMeshes ? 8 : 15;
    [Range(1, 10)]
    public float CheckDelay = 1.0f;
    /// <summary>
    /// Each copy's scale is multiplied by a factor drawn between 1.25 and 1.35.
    /// </summary>
    const float BaseScale = 1.3f;
    const float RandomScale = 0.05f;
    const float MinRange = 10f;
    const float MaxRange = 30f;
    /// <summary>
    /// Counts every instance GeneratePool has created and is only ever increased.
    /// </summary>
    int TotalPoolSize;
    public bool InitSucsess;
    const string LogPrefix = "RespawnManager ";
    public List<GameObject> SpawnPoints = new List<GameObject>();
    Transform Player;
    /// <summary>
    /// Indices held for a cooldown by Add and released oldest-first by Remove.
    /// </summary>
    List<int> RecentlyFailed = new List<int>();
    /// <summary>
    /// Points waiting for the spawn daemon, which tries the front entry on each pass of its loop.
    /// </summary>
    public List<SpawnPont> SpawnQueue = new List<SpawnPont>();
    public bool isSpawn;
    public int CurrentActive;

    /// <summary>
    /// Player and SpawnPoints are refreshed on every call; the early return only skips rebuilding
    /// the pool.
    /// </summary>
    public void Init()
    {
        SpawnPoints.Clear();
        Player = GameObject.FindGameObjectWithTag("Player").transform;

        if (InitSucsess)
        {
            Debug.Log(LogPrefix + "Already inited");
            return;
        }

        LoadZombiesPrefabFromFolder("New");

        for (int i = 0; i < Enemies.Count; i++)
        {
            GeneratePool(Enemies[i]);
        }

        // Shuffling keeps the pool from being ordered by prefab, which affects random picks and
        // the first-match picks of the typed spawn methods.
        Utils.Shuffle(ref EnemiesPool);

        Debug.Log(LogPrefix + "Initialization done");
        InitSucsess = true;
    }

    void LoadZombiesPrefabFromFolder(string folder)
    {
        // Each asset under the folder is cast to GameObject, and its name and prefab become an
        // Enemy with DefaultPoolSize copies.
        var loaded = Resources.LoadAll(folder);
        Debug.Log($"{LogPrefix}Loaded {loaded.Length} {folder}");
        for (int i = 0; i < loaded.Length; i++)
        {
            var go = loaded[i] as GameObject;
            Enemies.Add(new Enemy(go.name, go, DefaultPoolSize));
        }
    }

    /// <summary>
    /// Builds z.Count instances, each parented under this manager, with its audio, shadows, radar
    /// material, damage colliders and AI initialised before it joins the pool; TotalPoolSize grows
    /// by the same count.
    /// </summary>
    void GeneratePool(Enemy z)
    {
        for (int i = 0; i < z.Count; i++)
        {
            GameObject go = Instantiate(z.EnemyObject);
            // Example: a prefab at scale 1 ends up between 1.25 and 1.35.
            go.transform.localScale = go.transform.localScale * (BaseScale + Random.Range(-RandomScale, RandomScale));

            go.transform.SetParent(transform);
            go.GetComponent<AudioPlayer>().Init();
            go.GetComponent<CharacterShadows>().Init();
            // Index 0 needs at least one RadarMark among the children, inactive ones included.
            go.GetComponentsInChildren<RadarMark>(true)[0].GetMaterial();

            var colliders = go.GetComponentsInChildren<Zombie_Damager>(true);
            for (int j = 0; j < colliders.Length; ++j)
            {
                colliders[j].Init();
            }

            go.GetComponent<AI_Agent_Enemy>().Init();
            EnemiesPool.Add(go);
            TotalPoolSize++;
        }
    }

    public void AddSpawnQueue(SpawnPont item)
    {
        SpawnQueue.Add(item);
    }

    /// <summary>
    /// Time since level load when the burst timer last restarted; a burst fires once 90 seconds
    /// have passed and a spawn has occurred in this run.
    /// </summary>
    public float MobInterval = 999;
    /// <summary>
    /// Runs until stopped: it may sort the queue once, then loops each frame trying the front point
    /// and, every 90 seconds, bursting up to 10 extra enemies at the last point that spawned.
    /// </summary>
    IEnumerator SpawnDaemon()
    {
        SpawnDaemonRunning = true;
        while (true)
        {
            // In arena mode the daemon waits 10 seconds before it starts spawning.
            if (Arenamode)
            {
                yield return new WaitForSeconds(10);
            }

            // With more points queued than the active cap, a path is computed from the player's
            // nearest navmesh position (searched within 55 units) to each point, one per frame,
            // and the queue is sorted ascending by the value taken from that path's corners.
            if (SpawnQueue.Count > MaxActiveEnemies && !Arenamode)
            {
                NavMesh.SamplePosition(Player.position, out navHit, 55, NavMesh.AllAreas);
                for (int i = 0; i < SpawnQueue.Count; i++)
                {
                    NavMesh.CalculatePath(navHit.position, SpawnQueue[i].transform.position, NavMesh.AllAreas, path);
                    SpawnQueue[i].DistanceFromStart = path.corners.sqrMagnitude();
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForEndOfFrame();
                // Points with equal distances may come out in either order.
                SpawnQueue.Sort((SpawnPont s1, SpawnPont s2) => s1.DistanceFromStart.CompareTo(s2.DistanceFromStart));
            }

            MobInterval = Time.timeSinceLevelLoad;
            SpawnPont SpawnPoint = null;
            // This loop has no exit, so the arena wait and the sort above run once each time the
            // coroutine starts.
            while (true)
            {
                CurrentActive = TotalPoolSize - EnemiesPool.Count;
                // Room test: with TotalPoolSize 60 and MaxActiveEnemies 15 the pool must hold more
                // than 45, so at most 14 are active before one more spawns.
                if (SpawnQueue.Count > 0 && EnemiesPool.Count > TotalPoolSize - MaxActiveEnemies)
                {
                    // CheckPoint is true when something blocks the ray from the player toward the
                    // point, so enemies appear out of direct view; in arena mode the point moves
                    // to the back of the queue either way, otherwise it is dropped.
                    if (CheckPoint(SpawnQueue[0]))
                    {
                        SpawnAtPointAllowed(SpawnQueue[0]);
                        SpawnPoint = SpawnQueue[0];
                        if (Arenamode)
                        {
                            SpawnQueue.Add(SpawnQueue[0]);
                            SpawnQueue.RemoveAt(0);
                            yield return new WaitForSeconds(CheckDelay);
                        }
                        else
                        {
                            SpawnQueue.RemoveAt(0);
                        }
                    }
                    else
                    {
                        if (Arenamode)
                        {
                            SpawnQueue.Add(SpawnQueue[0]);
                        }
                        SpawnQueue.RemoveAt(0);
                    }
                }

                Debug.Log(MobInterval + 90 - Time.timeSinceLevelLoad);

                // Example: with MobInterval 100 the burst fires from 190 on; the point's limit
                // rises by 10 and up to 10 more enemies spawn there, one per frame, each only
                // while under the active cap.
                if (MobInterval + 90 - Time.timeSinceLevelLoad < 0 && SpawnPoint != null)
                {
                    SpawnPoint.spawnlimit += 10;
                    if (!Arenamode)
                    {
                        // Arenamode is raised only for the burst (Burst marks that, so StopSpawn can
                        // lower it). This lets SpawnAtPointAllowed ignore the point's limit and marks
                        // these enemies as arena enemies.
                        Arenamode = Burst = true;
                        for (int i = 0; i < 10; i++)
                        {
                            if (EnemiesPool.Count> TotalPoolSize - MaxActiveEnemies)
                            {
                                SpawnAtPointAllowed(SpawnPoint);
                                yield return null;
                            }
                        }
                        Arenamode = Burst = false;
                    }
                    else
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            if (EnemiesPool.Count > TotalPoolSize - MaxActiveEnemies)
                            {
                                SpawnAtPointAllowed(SpawnPoint);
                                yield return null;
                            }
                        }
                    }
                    // The timer restarts after the burst, so the next one comes 90 seconds after
                    // this one ends.
                    MobInterval = Time.timeSinceLevelLoad;
                }

                yield return null;
            }
        }
    }

    public bool SpawnDaemonRunning;
    Coroutine SapwnDaemonHandler;
    NewAI.AIUnitState State;
    public bool DespawnDaemonRunning;
    Coroutine DesapwnDaemonHandler;
    public List<AI_Agent_Enemy> DespawnQueue = new List<AI_Agent_Enemy>();

    /// <summary>
    /// Handles one queued enemy per frame: it returns to the pool only when its NewAI unit is
    /// sleeping, walking or eating, and in any other state it just leaves the queue and stays
    /// active.
    /// </summary>
    IEnumerator DespawnDaemon()
    {
        DespawnDaemonRunning = true;
        while (true)
        {
            if (DespawnQueue.Count > 0)
            {
                State = Singleton<NewAI>.GetInstance().AIUnits[DespawnQueue[0].NewAIid].State;

                if (State == NewAI.AIUnitState.Sleep || State == NewAI.AIUnitState.Walk || State == NewAI.AIUnitState.Eat)
                {
                    // The enemy is detached from its spawn point before it goes back to the pool.
                    DespawnQueue[0].point = null;
                    PutBack(DespawnQueue[0].gameObject);
                }

                DespawnQueue.RemoveAt(0);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Starts whichever daemon is not running; each daemon sets its flag before its first yield,
    /// which StartCoroutine reaches before returning, so an immediate second call does not start a
    /// duplicate.
    /// </summary>
    public void StartSpawn()
    {
        if (!SpawnDaemonRunning || !DespawnDaemonRunning)
        {
            if (!SpawnDaemonRunning)
            {
                SapwnDaemonHandler = StartCoroutine(SpawnDaemon());
            }
            if (!DespawnDaemonRunning)
            {
                DesapwnDaemonHandler = StartCoroutine(DespawnDaemon());
            }
        }
    }

    /// <summary>
    /// Stops the running daemons and clears their flags so StartSpawn can start them again.
    /// </summary>
    public void StopSpawn()
    {
        if (SpawnDaemonRunning)
        {
            SpawnDaemonRunning = false;
            StopCoroutine(SapwnDaemonHandler);
            if (Burst)
            {
                Arenamode = Burst = false;
            }
        }
        if (DespawnDaemonRunning)
        {
            DespawnDaemonRunning = false;
            StopCoroutine(DesapwnDaemonHandler);
        }
    }

    NavMeshPath path = new NavMeshPath();
    NavMeshHit navHit = new NavMeshHit();

    /// <summary>
    /// The ray runs from one unit above the player to one unit above the point, and its hit goes
    /// into sightHit.
    /// </summary>
    bool CheckPoint(SpawnPont point)
    {
        return Raycast(Player.position + Vector3.up, point.transform.position + Vector3.up, out sightHit);
    }

    /// <summary>
    /// Returns a new list of pooled enemies whose type flag matches at least one type the point
    /// enables; a point with no types enabled gets an empty list, so nothing spawns there.
    /// </summary>
    List<GameObject> FindAllAllowed(SpawnPont PointData)
    {
        return EnemiesPool.FindAll(query => {
            var enemy = query.GetComponent<AI_Agent_Enemy>();
            bool val = false;

            val |= PointData.SpawnCivillian && enemy.isCivillian;
            val |= PointData.SpawnDoctor && enemy.isDoctor;
            val |= PointData.SpawnSport && enemy.isSport;
            val |= PointData.SpawnMilitary && enemy.isMilitary;
            val |= PointData.SpawnOffice && enemy.isOffice;
            val |= PointData.SpawnPolice && enemy.isPolice;
            val |= PointData.SpawnWorker && enemy.isWorker;

            return val;
        });
    }


    /// <summary>
    /// Places a random pooled enemy of any type at the named object, with no spawn point record or
    /// limit.
    /// </summary>
    public void SpawnAtPoint(string ObjectName)
    {
        SpawnAtPoint(GameObject.Find(ObjectName).transform.position, EnemiesPool[Utils.RandomRange(0, EnemiesPool.Count - 1)]);
    }

    /// <summary>
    /// Without a SpawnPont on the named object any pooled enemy may be chosen; the point's limit
    /// and spawned count are not used here.
    /// </summary>
    public void SpawnAtPointAllowed(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        List<GameObject> Allowed = spawn == null ? EnemiesPool : FindAllAllowed(spawn);

        if (Allowed.Count > 0)
        {
            GameObject point = GameObject.Find(ObjectName);
            if (point != null)
            {
                SpawnAtPoint(point.transform.position, Allowed[Utils.RandomRange(0, Allowed.Count - 1)]);
            }
            else
            {
                Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
            }
        }
    }

    /// <summary>
    /// Respects spawnlimit unless Arenamode is on and passes the point along so the spawn is
    /// counted; for example, limit 3 with 3 spawned returns at once outside arena mode.
    /// </summary>
    public void SpawnAtPointAllowed(SpawnPont point)
    {
        if (point.spawned >= point.spawnlimit && !Arenamode)
        {
            return;
        }


        List<GameObject> Allowed = FindAllAllowed(point);

        if (Allowed.Count > 0)
        {
            SpawnAtPoint(point.transform.position, Allowed[Utils.RandomRange(0, Allowed.Count - 1)], point);
        }
    }


    /// <summary>
    /// A spawnlimit of zero or less blocks the spawn; otherwise the first pooled enemy whose name
    /// contains "Doctor" is placed, and if there is none SpawnAtPoint logs and returns. The limit
    /// is checked but the spawn is not counted against it.
    /// </summary>
    public void SpawnDoctorAtPoint(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        if (spawn != null && spawn.spawnlimit <= 0)
        {
            return;
        }

        GameObject point = GameObject.Find(ObjectName);
        if (point != null)
        {
            SpawnAtPoint(point.transform.position, EnemiesPool.Find(query => query.gameObject.name.Contains("Doctor")));
        }
        else
        {
            Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
        }
    }


    /// <summary>
    /// Same pattern as SpawnDoctorAtPoint with "Worker" as the name match; the typed methods below
    /// repeat it for their own names.
    /// </summary>
    public void SpawnWorkerAtPoint(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        if (spawn.spawnlimit <= 0)
        {
            return;
        }

        GameObject point = GameObject.Find(ObjectName);
        if (point != null)
        {
            SpawnAtPoint(point.transform.position, EnemiesPool.Find(query => query.gameObject.name.Contains("Worker")));
        }
        else
        {
            Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
        }
    }

    public void SpawnHomelessAtPoint(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        if (spawn.spawnlimit <= 0)
        {
            return;
        }

        GameObject point = GameObject.Find(ObjectName);
        if (point != null)
        {
            SpawnAtPoint(point.transform.position, EnemiesPool.Find(query => query.gameObject.name.Contains("Homeless")));
        }
        else
        {
            Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
        }
    }

    public void SpawnOfficeAtPoint(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        if (spawn.spawnlimit <= 0)
        {
            return;
        }

        GameObject point = GameObject.Find(ObjectName);
        if (point != null)
        {
            SpawnAtPoint(point.transform.position, EnemiesPool.Find(query => query.gameObject.name.Contains("Office")));
        }
        else
        {
            Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
        }
    }

    public void SpawnMilitaryAtPoint(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        if (spawn.spawnlimit <= 0)
        {
            return;
        }

        GameObject point = GameObject.Find(ObjectName);
        if (point != null)
        {
            SpawnAtPoint(point.transform.position, EnemiesPool.Find(query => query.gameObject.name.Contains("Military")));
        }
        else
        {
            Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
        }
    }

    public void SpawnCivillianAtPoint(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        if (spawn.spawnlimit <= 0)
        {
            return;
        }

        GameObject point = GameObject.Find(ObjectName);
        if (point != null)
        {
            SpawnAtPoint(point.transform.position, EnemiesPool.Find(query => query.gameObject.name.Contains("Civillian")));
        }
        else
        {
            Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
        }
    }

    public void SpawnPoliceAtPoint(string ObjectName)
    {
        SpawnPont spawn = GameObject.Find(ObjectName)?.GetComponent<SpawnPont>();

        if (spawn.spawnlimit <= 0)
        {
            return;
        }

        GameObject point = GameObject.Find(ObjectName);
        if (point != null)
        {
            SpawnAtPoint(point.transform.position, EnemiesPool.Find(query => query.gameObject.name.Contains("Police")));
        }
        else
        {
            Debug.Log($"{LogPrefix}Unable to find {ObjectName}");
        }
    }

    /// <summary>
    /// Shared by every spawn path: positions the enemy, turns it toward the player, copies the
    /// current Arenamode onto it and, when a point is given, records the enemy there. It leaves
    /// EnemiesPool before SetActive, so the active-cap count is already current.
    /// </summary>
    void SpawnAtPoint(Vector3 position, GameObject zombie, SpawnPont point = null)
    {
        if (zombie == null)
        {
            Debug.Log(LogPrefix + "No object to spawn");
            return;
        }

        zombie.transform.position = position;
        zombie.transform.LookAt(Player.position);
        var enemyAI = zombie.GetComponent<AI_Agent_Enemy>();

        enemyAI.ArenaMode = Arenamode;
        enemyAI.point = point;
        EnemiesPool.Remove(zombie);
        if (point != null)
        {
            point.Spawned.Add(enemyAI);
            point.spawned++;
        }

        zombie.SetActive(true);
    }

    /// <summary>
    /// Tells NewAI to enter arena mode, then raises the flag that the daemons and spawns read.
    /// </summary>
    public void ArenaOn()
    {
        Debug.Log(LogPrefix + "Arena On");
        Singleton<NewAI>.GetInstance().Arena();
        Arenamode = true;
    }

    public void ArenaOff()
    {
        Debug.Log(LogPrefix + "Arena Off");
        Arenamode = false;
    }

    /// <summary>
    /// Reverses the pool removal in SpawnAtPoint; the enemy's point field and the point's Spawned
    /// list are not changed here.
    /// </summary>
    public void PutBack(GameObject enemy)
    {
        enemy.SetActive(false);
        EnemiesPool.Add(enemy);
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so only enemies out in the world are returned;
    /// then arena mode, CheckDelay and both queues are reset and the daemons are stopped.
    /// </summary>
    public void PutAllBack()
    {
        Debug.Log(LogPrefix + "All enemies back to pool");
        var enemies = FindObjectsOfType<AI_Agent_Enemy>();
        for (int i = 0; i < enemies.Length; i++)
        {
            PutBack(enemies[i].gameObject);
        }

        Arenamode = false;
        CheckDelay = 1.0f;
        SpawnQueue.Clear();
        DespawnQueue.Clear();
        StopSpawn();
    }

    /// <summary>
    /// Each Add schedules one Remove after the cooldown plus 5 seconds, so a cooldown of 3 holds
    /// the index for 8 seconds.
    /// </summary>
    void Add(int _index, float cooldown)
    {
        RecentlyFailed.Add(_index);
        Invoke("Remove", cooldown + 5.0f);
    }

    /// <summary>
    /// Drops the oldest entry, not necessarily the one whose timer fired, so entries leave in
    /// insertion order whatever their cooldowns.
    /// </summary>
    void Remove()
    {
        if (RecentlyFailed.Count > 0)
        {
            RecentlyFailed.RemoveAt(0);
        }
    }

    RaycastHit sightHit;
    Vector3 origin;
    Vector3 direction1, direction2, direction3;

    /// <summary>
    /// True only when a collider lies on the ray from source toward target, capped at 50 units; a
    /// target 80 units away is tested over its first 50 only, so a clear first 50 returns false.
    /// </summary>
    bool Raycast(Vector3 source, Vector3 target, out RaycastHit hit)
    {
        if (Physics.Raycast(source, target - source, out hit, Mathf.Min(Vector3.Magnitude(target - source), 50.0f)))
        {
            return hit.collider != null;
        }
        return false;
    }
}
