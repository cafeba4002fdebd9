/*
 * Exercises player progress through the StatisticsManager and Levels_Manager singletons inside a
 * Harness scene. It covers XP thresholds and levels, score and session XP built from the hit
 * counters, the level-up event and its UI, the seconds timer, rank colours and pips, and saved
 * unlock and load state. Each test starts the game or a level through Harness, often with a
 * callback that seeds PlayerDataManager values. It then sets counters and waits real time before
 * reading results.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>XP, levels, score and time (StatisticsManager, RankIcon, UIData) and level unlocks (Levels_Manager).</summary>
    public class ProgressTests
    {
        static StatisticsManager Stats => StatisticsManager.GetInstance();

        [Fact]
        public void XpThresholdsDoubleAndLevelIsOnePastTheHighestReached()
        {
            Harness.Start();
            // Index 0 gives 0, and index n gives 1000 shifted left by n-1: 1000, 2000, 4000, 8000,
            // and so on up to 1000 << 20 at index 21. Indexes outside 0..21 give 0.
            Assert.Equal(new[] { 0, 1000, 2000, 4000, 8000 }, Enumerable.Range(0, 5).Select(Stats.GetLevelValue));
            Assert.Equal(1000 << 20, Stats.GetLevelValue(21));
            Assert.Equal(0, Stats.GetLevelValue(22));
            Assert.Equal(0, Stats.GetLevelValue(-1));
            // The level is the highest index whose value the XP reaches, plus one. 999 reaches
            // only index 0, giving level 1; 1000 reaches index 1, giving level 2; int.MaxValue
            // passes index 21, giving level 22.
            Assert.Equal(new[] { 1, 1, 2, 2, 3, 22 }, new[] { 0, 999, 1000, 1999, 2000, int.MaxValue }.Select(Stats.GetLevelByXP));
        }

        [Fact]
        public void ScoreAndSessionXpComeFromTheCountersScaledByLevel()
        {
            // Saved XP of 1000 puts the player at level 2, the level in force while the score
            // below is computed.
            Harness.Level(0, () => PlayerDataManager.XP = 1000);
            Assert.Equal(2, Stats.PlayerLevel);
            Stats.Kills = 3;
            Stats.HeadShots = 1;
            Stats.LegShots = 1;
            Stats.ArmShots = 1;
            Stats.time = 60;
            // The expected 1700 is written as one addend per counter or time value set above.
            Assert.Equal(300 + 200 + 300 + 300 + 600, Stats.Score);

            Stats.Reset();
            Stats.Shots = 10;
            Stats.Hits = 5;
            Stats.Kills = 1;
            // Reset clears the session counters but not the saved 1000. XP therefore reads saved
            // plus session, and GetXPGained returns only the 60 earned since Reset.
            Assert.Equal(1060, Stats.XP);
            Assert.Equal(60, Stats.GetXPGained());
        }

        [Fact]
        public void XpStopsBelowTheTopThreshold()
        {
            Harness.Level(0, () => PlayerDataManager.XP = (1000 << 20) - 1000);
            Stats.Kills = 100;
            // Saved 1,048,575,000 plus the XP of 100 kills would pass the top threshold of
            // 1,048,576,000. XP is held one below it, so the level stays 21 rather than reaching
            // 22.
            Assert.Equal((1000 << 20) - 1, Stats.XP);
            Assert.Equal(21, Stats.PlayerLevel);
        }

        /// <summary>A level-up fires once, shows "level up!" and moves the XP bar to the new level's span.</summary>
        [Fact]
        public void LevelUpFiresOnceAndRescalesTheXpBar()
        {
            // 990 XP sits ten short of the level 2 threshold, so one kill and five shots cross it.
            Harness.Level(0, () => { PlayerDataManager.XP = 990; PlayerDataManager.Tutorial = false; });
            int changes = 0;
            Stats.OnPlayerLevelChanged += () => changes++;
            Stats.Kills = 1;
            Stats.Shots = 5;
            Harness.Wait(0.5f);
            Assert.Equal(1, changes);
            Assert.Equal(2, Stats.PlayerLevel);
            UIData ui = Harness.Find<UIData>();
            Assert.Equal("2", ui.Level.text);
            // After the level-up, the slider spans GetLevelValue(1) to GetLevelValue(2).
            Assert.Equal(new[] { 1000f, 2000f }, new[] { ui.XPSlider.minValue, ui.XPSlider.maxValue });
            Assert.Contains(Harness.Field<System.Collections.Generic.List<MessageBox.Message>>(ui.GetComponentInChildren<MessageBox>(), "Messages"), m => m.MessageText == "level up!");
        }

        [Fact]
        public void TimeCountsSecondsOnceAfterResetAndReadsAsMinutesAndSeconds()
        {
            Harness.Level(0);
            Stats.Reset();
            // A second Reset must not start a second count: after 3.05 s the time is 3, not 6.
            Stats.Reset();
            Harness.Wait(3.05f);
            Assert.Equal(3, Stats.time);
            Assert.Equal("0:03", Stats.GetTimeAsString());
            Stats.time = 65;
            Assert.Equal("1:05", Stats.GetTimeAsString());
            Stats.time = 600;
            Assert.Equal("10:00", Stats.GetTimeAsString());
        }

        /// <summary>Bands of five levels share a colour (the narrowest band wins); the pips cycle 1..5 and tighten.</summary>
        [Fact]
        public void RankIconShowsPipsInTheBandColour()
        {
            Harness.Start();
            Assert.Equal(new Color(205f / 255f, 127f / 255f, 50f / 255f), Stats.GetLevelColor(3).GetColor("_Color"));
            Assert.Equal(new Color(1f, 215f / 255f, 0f), Stats.GetLevelColor(12).GetColor("_Color"));
            Assert.Equal(new Color(0f, 125f / 255f, 1f), Stats.GetLevelColor(18).GetColor("_Color"));
            Assert.Equal(new Color(1f, 79f / 255f, 0f), Stats.GetLevelColor(23).GetColor("_Color"));
            // Levels 6 and 10 share a five-level band and get the very same material instance, not
            // merely an equal colour. Level 26 lies past every band.
            Assert.Same(Stats.GetLevelColor(6), Stats.GetLevelColor(10));
            Assert.Null(Stats.GetLevelColor(26));

            RankIcon icon = Harness.Find<LoginManager>().Icon;
            Transform pips = icon.transform;
            icon.Value = 7;
            // Level 7 is the second level of its band, so two of the five pips are active.
            Assert.Equal(new[] { true, true, false, false, false }, Enumerable.Range(0, 5).Select(i => pips.GetChild(i).gameObject.activeSelf));
            Assert.Same(Stats.GetLevelColor(7), pips.GetChild(1).GetComponent<Image>().material);
            Assert.Equal(-18f, icon.GetComponent<VerticalLayoutGroup>().spacing);
            icon.Value = 24;
            Assert.Equal(4, Enumerable.Range(0, 5).Count(i => pips.GetChild(i).gameObject.activeSelf));
            Assert.Equal(-10f, icon.GetComponent<VerticalLayoutGroup>().spacing);
            icon.Value = 0;
            Assert.Equal(0, Enumerable.Range(0, 5).Count(i => pips.GetChild(i).gameObject.activeSelf));
            Assert.Equal(-20f, icon.GetComponent<VerticalLayoutGroup>().spacing);
        }

        /// <summary>Finishing a level unlocks its list (by scene name, or by index for a level of the same scene) and queues the next.</summary>
        [Fact]
        public void UnlockNextLevelUnlocksItsListAndQueuesTheNext()
        {
            Harness.Start(() => PlayerDataManager.CurrentLevel = 0);
            Levels_Manager levels = Levels_Manager.GetInstance();
            // Unlock lists are space-separated level indexes. Level 2 ends its chain with
            // NextLevelId -1, which the second call relies on.
            levels.Levels[0].UnlockIDs = "1 2";
            levels.Levels[0].NextLevelId = 1;
            levels.Levels[2].NextLevelId = -1;
            levels.UnlockNextLevel();
            Assert.Equal(1, PlayerPrefs.GetInt("Level_Kill"));
            Assert.Equal(1, PlayerPrefs.GetInt("Level_Timed"));
            Assert.False(PlayerPrefs.HasKey("Level_Arena"));
            Assert.True(levels.AutoLoad);
            Assert.Equal(1, levels.NextLevelID);

            levels.Levels[2].UnlockIDs = " 2  3";
            PlayerDataManager.CurrentLevel = 2;
            PlayerDataManager.CurrentLevelCheckpoint = 21;
            PlayerDataManager.Health = 40;
            PlayerDataManager.Medkit = 2;
            levels.AutoLoad = false;
            levels.UnlockNextLevel();
            // Level 2 shares the current scene, so its unlock is keyed by the index "2" rather
            // than a scene name.
            Assert.Equal(1, PlayerPrefs.GetInt("2"));
            Assert.Equal(1, PlayerPrefs.GetInt("Level_Arena"));
            Assert.False(levels.AutoLoad);
            // Finishing also resets the run: checkpoint 0, full health of 100 and no medkits.
            Assert.Equal(new[] { 0, 100, 0 }, new[] { PlayerDataManager.CurrentLevelCheckpoint, PlayerDataManager.Health, PlayerDataManager.Medkit });

            PlayerDataManager.CurrentLevel = 99;
            levels.Levels[3].UnlockIDs = "x";
            // With a current level of 99, the call still reaches the list of Levels[3], and the
            // non-numeric entry throws FormatException instead of being skipped.
            Assert.Throws<FormatException>(() => levels.UnlockNextLevel());
        }

        /// <summary>An arena keeps the campaign level (Continue still resumes it); a campaign level clears the arena.</summary>
        [Fact]
        public void LoadLevelKeepsTheCampaignLevelForArenas()
        {
            Harness.Start(() => { PlayerDataManager.CurrentLevel = 1; PlayerDataManager.CurrentLevelCheckpoint = 11; });
            Assert.True(Harness.Obj("Continue") != null && Harness.Obj("NewGame") == null);
            Harness.Run("tap Levels_Manager.LoadLevel 3");
            Levels_Manager levels = Levels_Manager.GetInstance();
            // Loading arena 3 leaves CurrentLevel at 1 and records the arena and its level code
            // separately.
            Assert.Equal(new[] { 1, 3, levels.Levels[3].ByteData }, new[] { PlayerDataManager.CurrentLevel, PlayerDataManager.CurrentArena, PlayerDataManager.ByteData });
            Harness.Run("tap Levels_Manager.LoadLevel 2");
            Assert.Equal(new[] { 2, -1, levels.Levels[2].ByteData }, new[] { PlayerDataManager.CurrentLevel, PlayerDataManager.CurrentArena, PlayerDataManager.ByteData });
            Assert.Throws<ArgumentOutOfRangeException>(() => levels.LoadLevel(levels.Levels.Count));

            levels.NewGame();
            Assert.Equal(new[] { 0, 0, 100 }, new[] { PlayerDataManager.CurrentLevel, PlayerDataManager.CurrentLevelCheckpoint, PlayerDataManager.Health });
        }
    }
}
