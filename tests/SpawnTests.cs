/*
 * Loads level 0 with a setup callback and exercises enemy spawning. The tests look at
 * RespawnManager's pool and its spawn and despawn queues, SpawnPont limits and allowed kinds, and
 * the thinning of points by AIDirector. Points are moved, cloned or created to set up each case.
 * Active enemies are counted by finding every AI_Agent_Enemy in the scene, and the checks rely on
 * pooled copies not being found that way.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The enemy pool and spawn gate (RespawnManager, SpawnPont) and spawn-point thinning (AIDirector).</summary>
    public class SpawnTests
    {
        /// <summary>
        /// Unity's FindObjectsOfType skips inactive objects, so only spawned enemies count. This is
        /// why pool plus active equals the pool total.
        /// </summary>
        static AI_Agent_Enemy[] Active() => Object.FindObjectsOfType<AI_Agent_Enemy>();

        /// <summary>Every zombie prefab gets 10 pooled copies (5 on low memory), each 1.3 ± 0.05 times its size, asleep under the manager.</summary>
        [Theory]
        [InlineData(4096, 10)]
        [InlineData(200, 5)]
        public void PoolHoldsCopiesOfEveryZombiePrefab(int memory, int copies)
        {
            Harness.Level(0, () => { Host.SystemMemorySize = memory; PlayerDataManager.Tutorial = false; });
            RespawnManager rm = RespawnManager.GetInstance();
            // Each prefab under Resources/New is one zombie kind, and the pool should hold copies
            // times kinds.
            int kinds = Resources.LoadAll("New").Length;
            Assert.True(kinds > 0);
            Assert.All(rm.Enemies, e => Assert.Equal(copies, e.Count));
            Assert.Equal(kinds * copies, Harness.Field<int>(rm, "TotalPoolSize"));
            Assert.Equal(kinds * copies, rm.EnemiesPool.Count + Active().Length);
            // The range 1.25–1.35 is 1.3 ± 0.05. Stripping "(Clone)" from the copy's name gives
            // the prefab to compare against.
            Assert.All(rm.EnemiesPool, z => Assert.InRange(z.transform.localScale.x / Resources.Load<GameObject>("New/" + z.name.Replace("(Clone)", "")).transform.localScale.x, 1.25f, 1.35f));
            Assert.All(rm.EnemiesPool, z => Assert.Same(rm.transform, z.transform.parent));
        }

        /// <summary>No more than MaxActiveEnemies are out; a visible point is dropped; an enemy put back frees a place; a long queue is sorted.</summary>
        [Fact]
        public void SpawnGateKeepsTheCapAndSpawnsOnlyOutOfSight()
        {
            Harness.Level(0, () => PlayerDataManager.Tutorial = false);
            RespawnManager rm = RespawnManager.GetInstance();
            Assert.Empty(Active());
            SpawnPont[] points = Object.FindObjectsOfType<SpawnPont>();
            // Placing this point at (0, 0, 3) puts it close in front of the start, so the gate
            // should drop it from the queue without spawning there.
            SpawnPont visible = points[0];
            visible.transform.position = new Vector3(0, 0, 3);
            rm.SpawnQueue.Clear();
            rm.AddSpawnQueue(visible);
            foreach (SpawnPont p in points.Skip(1))
            {
                // A limit of 5 on each other point is enough to fill the cap of 3 without the
                // visible point.
                p.spawnlimit = 5;
                rm.AddSpawnQueue(p);
            }
            rm.MaxActiveEnemies = 3;
            rm.StartSpawn();
            Harness.Wait(2);
            Assert.Equal(3, Active().Length);
            Assert.Equal(3, rm.CurrentActive);
            Assert.DoesNotContain(visible, rm.SpawnQueue);
            Assert.Equal(0, visible.spawned);
            Assert.All(Active(), z => Assert.NotEqual(visible, z.point));

            // Putting one enemy back lowers the count to 2, and within 0.5 s the running gate
            // fills the freed place again.
            rm.PutBack(Active()[0].gameObject);
            Assert.Equal(2, Active().Length);
            Harness.Wait(0.5f);
            Assert.Equal(3, Active().Length);

            // PutAllBack returns every enemy to the pool and also stops arena mode, both daemons
            // and the queue, so the level starts over from nothing.
            rm.PutAllBack();
            Assert.Empty(Active());
            Assert.Equal(Harness.Field<int>(rm, "TotalPoolSize"), rm.EnemiesPool.Count);
            Assert.False(rm.Arenamode || rm.SpawnDaemonRunning || rm.DespawnDaemonRunning);
            Assert.Empty(rm.SpawnQueue);

            // A queue longer than the cap is sorted by distance first, equal distances included.
            for (int i = 0; i < 20; i++)
            {
                // Twenty clones of one point share its position, so their distances tie. This
                // exercises sorting with equal keys while the cap still holds at 3.
                rm.AddSpawnQueue(Object.Instantiate(points[1]));
            }
            rm.StartSpawn();
            Harness.Wait(2);
            Assert.Equal(3, Active().Length);
        }

        /// <summary>A point spawns only the kinds it allows and only up to its limit (arena mode ignores the limit and going over despawns what it spawned).</summary>
        [Fact]
        public void PointSpawnsAllowedKindsUpToItsLimit()
        {
            Harness.Level(0, () => PlayerDataManager.Tutorial = false);
            RespawnManager rm = RespawnManager.GetInstance();
            SpawnPont p = Object.FindObjectsOfType<SpawnPont>()[0];
            // With every civilian kind disabled, only police can spawn, as the isPolice check
            // below confirms.
            p.SpawnDoctor = p.SpawnWorker = p.SpawnOffice = p.SpawnSport = p.SpawnMilitary = p.SpawnCivillian = false;
            p.spawnlimit = 1;
            // A limit of 1 lets the first call spawn and makes the second call spawn nothing.
            rm.SpawnAtPointAllowed(p);
            rm.SpawnAtPointAllowed(p);
            AI_Agent_Enemy police = Assert.Single(Active());
            Assert.True(police.isPolice);
            Assert.Same(p, police.point);
            Assert.Equal(p.transform.position, police.transform.position);
            Assert.DoesNotContain(police.gameObject, rm.EnemiesPool);
            Assert.Equal(1, p.spawned);

            // In arena mode the limit is ignored and the point's own tracking is cleared. Each
            // spawned enemy goes to DespawnQueue instead, so the queue grows to 2 and then 4.
            rm.ArenaOn();
            rm.SpawnAtPointAllowed(p);
            Assert.Equal(2, Active().Length);
            Assert.True(Active().All(z => z.isPolice));
            Assert.Empty(p.Spawned);
            Assert.Equal(0, p.spawned);
            Assert.Equal(2, rm.DespawnQueue.Count);
            rm.SpawnAtPointAllowed(p);
            rm.SpawnAtPointAllowed(p);
            Assert.Empty(p.Spawned);
            Assert.Equal(4, rm.DespawnQueue.Count);

            // SpawnDoctorAtPoint obeys the limit: with 0 nothing spawns, and with 1 exactly one
            // doctor appears.
            p.spawnlimit = 0;
            rm.SpawnDoctorAtPoint(p.name);
            Assert.Equal(4, Active().Length);
            p.spawnlimit = 1;
            rm.SpawnDoctorAtPoint(p.name);
            Assert.Single(Active(), z => z.isDoctor);
        }

        /// <summary>A Halloween zombie wears the pumpkin alone.</summary>
        [Fact]
        public void HalloweenZombieWearsOnlyThePumpkin()
        {
            Harness.Level(0, () => { PlayerDataManager.Tutorial = false; PlayerDataManager.Halloween = true; });
            RespawnManager.GetInstance().SpawnAtPointAllowed(Object.FindObjectsOfType<SpawnPont>()[0]);
            Transform hairs = Assert.Single(Active()).GetComponentInChildren<RandomHairs>().transform;
            // Only the first hair child, the pumpkin, is active, and the other three are off.
            Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(i => hairs.GetChild(i).gameObject.activeSelf));
        }

        /// <summary>Hardness (clamped to 0..1) caps how many close neighbours a point keeps and sets its spawn limit (at least 1).</summary>
        [Theory]
        [InlineData(0.5f, 2, 3)]
        [InlineData(1.5f, 4, 7)]
        [InlineData(-1f, 0, 1)]
        public void DirectorThinsPointsByHardness(float curve, int neighbours, int limit)
        {
            Harness.Level(0, () => PlayerDataManager.Tutorial = false);
            AIDirector director = Harness.Find<AIDirector>();
            foreach (SpawnPont p in Object.FindObjectsOfType<SpawnPont>())
            {
                // The scene's own points are disabled so the director works from the twelve grid
                // points made below.
                p.gameObject.SetActive(false);
            }
            for (int i = 0; i < 12; i++)
            {
                // The grid is 4 × 3 with 3 units between points, and the check below counts
                // neighbours closer than 10 units (sqrMagnitude < 100).
                new GameObject("P" + i).AddComponent<SpawnPont>().transform.position = new Vector3(i % 4 * 3, 0, i / 4 * 3);
            }
            // A flat curve gives the same hardness at every distance. For example, 1.5 clamps to
            // 1, giving limit 7 and at most 4 neighbours, while -1 clamps to 0, giving limit 1 and
            // no neighbours.
            director.HardnessOverDistance = new AnimationCurve(new Keyframe(0, curve), new Keyframe(1, curve));
            director.GenerateLevel();
            Assert.NotEmpty(director.Points);
            foreach (SpawnPont p in director.Points)
            {
                Assert.Equal(Mathf.Clamp01(curve), p.Hardness);
                Assert.Equal(limit, p.spawnlimit);
                Assert.True(director.Points.Count(q => q != p && (q.transform.position - p.transform.position).sqrMagnitude < 100) <= neighbours, p.name);
            }
        }
    }
}
