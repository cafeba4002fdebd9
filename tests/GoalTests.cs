/*
 * Tests ObjectiveManager's goals by loading a menu level through Harness.Level with the tutorial
 * off, then moving the player and raising the StatisticsManager counters directly instead of
 * fighting. Progress is read from the goal texts and from MessageBox's private Messages list,
 * where Goal Complete appears once a goal is met. The helper properties look their objects up
 * again on every use, so they follow the world the current test started.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Goals and waves (ObjectiveManager): a goal counts from the moment its target is reached.</summary>
    public class GoalTests
    {
        static StatisticsManager Stats => StatisticsManager.GetInstance();
        static ObjectiveManager Goals => Harness.Find<ObjectiveManager>();
        static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;

        /// <summary>
        /// Reads the private queue by reflection and keeps only the texts, so a message counts both
        /// while it waits and while it shows.
        /// </summary>
        static List<string> Queued() => Harness.Field<List<MessageBox.Message>>(Harness.Find<MessageBox>(), "Messages").Select(m => m.MessageText).ToList();

        /// <summary>
        /// Teleports the player and gives the game a tenth of a second, enough for the target check
        /// to notice the arrival.
        /// </summary>
        static void Goto(Vector3 position)
        {
            Player.position = position;
            Harness.Wait(0.1f);
        }

        /// <summary>Kills made while a target is pending do not count; once reached, the goal counts down and completes once.</summary>
        [Fact]
        public void KillGoalCountsOnlyFromTheTargetAndCompletesOnce()
        {
            Harness.Level(1, () => PlayerDataManager.Tutorial = false);
            // The kill level opens with its briefing and the game paused at time scale 0.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Goals.Briefing.activeSelf);
            Assert.Equal("Parking", Goals.Title.text);
            // Tapping the briefing's Start resumes normal speed.
            Harness.Run("tap ShowHideList.ShowHide");
            Assert.Equal(1f, Time.timeScale);
            Harness.Wait(1.1f);
            // After a second the player stands at start point 0, compared on z to whole units.
            Assert.Equal(Harness.Obj("StartPoint_0").transform.position.z, Player.position.z, 0);
            // This level's goal is 10 kills, shown as the count left.
            Assert.Equal("10", Goals.KillText.text);

            // A go-to target set now makes the goal wait: the counter hides, and the 25 kills
            // below happen before the target is reached.
            Goals.SetGoToTarget("Terminal");
            Harness.Wait(0.1f);
            Stats.Kills += 25;
            Assert.False(Goals.KillText.gameObject.activeSelf);
            Assert.DoesNotContain("Goal Complete", Queued());
            Goto(Harness.Obj("Terminal").transform.position);
            // Arrival clears the target, and the counter is back at 10 because it counts from the
            // kills at that moment, not from level start.
            Assert.Null(ObjectiveManager.Target);
            Assert.Equal("10", Goals.KillText.text);
            Stats.Kills += 9;
            // 9 kills after arrival leave 10 - 9 = 1.
            Assert.Equal("1", Goals.KillText.text);
            Assert.DoesNotContain("Goal Complete", Queued());
            Stats.Kills += 1;
            Stats.Kills += 10;
            // The tenth kill completes the goal; the further 10 kills queue no second Goal
            // Complete, and Assert.Single checks there is exactly one.
            Assert.Single(Queued(), "Goal Complete");
            // The level-complete screen follows some seconds after completion.
            Harness.Wait(5.5f);
            Assert.True(Harness.Find<Agent_Human>().LevelCompleteUI.activeSelf);
        }

        /// <summary>A goal level keeps only its start point, clears the collectables and ends after its minutes.</summary>
        [Fact]
        public void TimeGoalUsesItsStartPointAndEndsAfterItsMinutes()
        {
            Harness.Level(2, () => PlayerDataManager.Tutorial = false);
            Harness.Run("tap ShowHideList.ShowHide");
            Harness.Wait(0.2f);
            // A goal level keeps one tagged start point, the one named by the spawn digit of the
            // level code in ByteData.
            GameObject point = Assert.Single(GameObject.FindGameObjectsWithTag("StartPoint"));
            Assert.Equal("StartPoint_" + ByteDataParser.ParseByteData(PlayerDataManager.ByteData).SpawnPoint, point.name);
            Assert.Equal(point.transform.position.z, Player.position.z, 0);
            // The collectables are emptied and no weapon slot takes collectable clips, so no ammo
            // can be picked up.
            Assert.Equal(0, Harness.Obj("Collectables").transform.childCount);
            Assert.All(Harness.Find<Agent_Human>().WeaponSlots, s => Assert.Equal(Weapon.AmmoType.None, s.SlotWeapon.CollectableClipID));
            // The timed level's goal message is Survive 60 seconds.
            Assert.Contains("Survive 60 seconds", Queued());

            // The timer is driven by setting the statistics time, counted from its value at this
            // point.
            int start = Stats.time;
            Stats.time = start + 30;
            // 30 seconds in, 60 - 30 = 30 remain.
            Assert.Equal("30", Goals.TimeText.text);
            Assert.DoesNotContain("Goal Complete", Queued());
            // At 60 seconds the goal completes.
            Stats.time = start + 60;
            Assert.Contains("Goal Complete", Queued());
        }

        /// <summary>The arena reports its own view and chains waves: each completed goal makes a new one within the clamp and sets the enemy cap (4 when skinned meshes are limited).</summary>
        [Theory]
        [InlineData(2, 8)]
        [InlineData(0, 4)]
        public void ArenaChainsGeneratedWaves(int quality, int cap)
        {
            // Quality 2 (High) allows 8 active enemies; quality 0 (Low) limits skinned meshes,
            // which caps them at 4.
            Harness.Level(3, () => { PlayerDataManager.Tutorial = false; PlayerDataManager.QualityLevel = quality; });
            RespawnManager spawns = RespawnManager.GetInstance();
            // The arena is endless and puts the spawner in arena mode.
            Assert.True(Goals.isEndless && spawns.Arenamode);
            Assert.Equal(cap, spawns.MaxActiveEnemies);
            // The arena starts straight away with a go-to target and no briefing.
            Assert.Contains("Go to target", Queued());
            Assert.NotNull(ObjectiveManager.Target);
            Assert.False(Goals.Briefing.activeSelf);
            // Analytics logs a view named after the arena.
            Assert.True(Harness.Logged("Analytics: view Arena Arena"));

            Goto(ObjectiveManager.Target.position);
            Assert.Null(ObjectiveManager.Target);
            // Reaching the target starts wave 1.
            Assert.Contains("Wave 1", Queued());
            // 100 kills and 600 seconds meet either goal a wave can get (10 kills or 1 minute), so
            // the test passes whichever type was generated.
            Stats.Kills += 100;
            Stats.time += 600;
            Assert.Contains("Goal Complete", Queued());
            // The completed wave moves the counter to 2, and a new target follows.
            Assert.Equal(2, Harness.Field<int>(Goals, "WaveCounter"));
            Assert.NotNull(ObjectiveManager.Target);
            // The cap is set again for the new wave, to the same quality-based value.
            Assert.Equal(cap, spawns.MaxActiveEnemies);
            ByteDataParser.BData wave = Harness.Field<ByteDataParser.BData>(Goals, "bData");
            // A generated goal is either 10 kills or 1 minute.
            Assert.True(wave.GameType == ByteDataParser.BData._GameType.FragGoal ? wave.FragGoal == 10 : wave.TimeGoal == 1);
            // Its spawn point indexes one of the level's start points.
            Assert.InRange(wave.SpawnPoint, 0, GameObject.FindGameObjectsWithTag("StartPoint").Length - 1);
        }
    }
}
