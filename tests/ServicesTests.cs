/*
 * Tests the leaderboard panel against scores seeded into GooglePlayManager, and the save and
 * memory tamper checks that lead to PlayerDataManager.Exterminatus. Leaderboard taps go through
 * Harness.Run, and results are read after short waits because rows fill only once the scores
 * arrive. The tamper tests edit raw PlayerPrefs or an ObscuredInt field. They then check the wipe,
 * the warning, the analytics event and which values survive.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using Id = PlayServices.LeaderboardId;

namespace Tests
{
    /// <summary>Leaderboard rows (Leaderboard_Manager, GPGRow) and the tampered save and wipe (ObscuredPrefs, PlayerDataManager.Exterminatus).</summary>
    public class ServicesTests
    {
        static string[] Row(GPGRow r) => new[] { r.Position.text, r.Name.text, r.Score.text };
        /// <summary>
        /// Counts the active children of the rank badge, which are the pips shown.
        /// </summary>
        static int Pips(GPGRow r) => r.Rank.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);

        /// <summary>Rows fill from the top scores of the filter; a player ranked below the table takes the last row; rank badges only on the players board; a failed load signs out.</summary>
        [Fact]
        public void LeaderboardFillsRowsForTheFilterAndKeepsThePlayerInView()
        {
            Harness.Start(() => { PlayerDataManager.XP = 500; PlayerDataManager.PlayerName = GooglePlayManager.LocalPlayerId; });
            GooglePlayManager gpm = GooglePlayManager.Instance;
            string players = PlayServices.GetInstance().GetLeaderboardId(Id.PlayersTop), arena = PlayServices.GetInstance().GetLeaderboardId(Id.ArenaTop);
            for (int i = 1; i <= 7; i++)
            {
                // Scores run from 1000 to 7000, and only p3 carries the true flag; the Friends
                // view later lists Name3 alongside the player.
                gpm.AddScore(players, "p" + i, "Name" + i, i * 1000, i == 3);
            }
            gpm.AddScore(players, "old", "Old", 100000);
            gpm.AddScore(arena, "p1", "Name1", 50);
            Harness.Run("tap LoginManager.LoginLogout");
            Harness.Wait(0.3f);

            Harness.Run("tap Leaderboard_Manager.UpdatePlayersLeaderboard");
            GPGRow[] rows = Harness.Find<Leaderboard_Manager>().GetComponentsInChildren<GPGRow>();
            // Straight after the tap, rows show their position numbers with an empty name and
            // score until the scores load.
            Assert.Equal(new[] { "1.", "", "" }, Row(rows[0]));
            Assert.Equal("5.", rows[4].Position.text);
            Harness.Wait(0.2f);
            Assert.Equal(new[] { "1.", "Old", "100000" }, Row(rows[0]));
            // 100000 XP passes 64000 (level 8) but not 128000, and level 8 is third in its band,
            // so three pips show.
            Assert.Equal(3, Pips(rows[0]));
            // The top four are Old, Name7, Name6 and Name5. The player's 500 XP ranks ninth of
            // nine, so it takes over the fifth row.
            Assert.Equal(new[] { "4.", "Name5", "5000" }, Row(rows[3]));
            Assert.Equal(new[] { "9.", "Player", "500" }, Row(rows[4]));

            Harness.Run("tap Leaderboard_Manager.SetFriends");
            Harness.Wait(0.2f);
            Assert.Equal(new[] { "Name3", "Player", "" }, rows.Take(3).Select(r => r.Name.text));
            Assert.Equal(new[] { "3000", "500", "" }, rows.Take(3).Select(r => r.Score.text));
            // The button of the active filter is disabled.
            Assert.False(Harness.Find<Leaderboard_Manager>().Friends.interactable);

            Harness.Run("tap Leaderboard_Manager.UpdateArenaLeaderboard", "tap Leaderboard_Manager.SetAllUsers");
            Harness.Wait(0.2f);
            Assert.Equal(new[] { "1.", "Name1", "50" }, Row(rows[0]));
            // The arena board shows no rank badge pips.
            Assert.Equal(0, Pips(rows[0]));

            int from = Harness.Log.Count;
            Harness.Run("offline", "tap Leaderboard_Manager.SetAllTime");
            Harness.Wait(0.2f);
            Assert.True(Harness.Logged("AndroidMessage: Network problem", from));
            // After the failed load, the panel two levels up is hidden and the connection is
            // signed out.
            Assert.False(rows[0].transform.parent.parent.gameObject.activeSelf);
            Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
        }

        /// <summary>A save edited outside the game is caught on the first read: the player is warned and progress (but not settings) wiped, once.</summary>
        [Fact]
        public void EditedSaveWipesProgressOnceAndKeepsSettings()
        {
            Harness.Start(() =>
            {
                PlayerDataManager.XP = 5000;
                PlayerDataManager.CurrentLevel = 2;
                PlayerDataManager.SetPrefs("Level_Kill", 1);
                PlayerDataManager.SetScope("weapon_rifle", 3);
                PlayerDataManager.QualityLevel = 1;
                PlayerDataManager.MusicLevel = -5;
                PlayerPrefs.SetInt("CurrentLevel", 3);
                // These two raw PlayerPrefs writes bypass ObscuredPrefs; this is the edit the
                // first read must catch.
                PlayerPrefs.SetString("PrefsKeys", PlayerPrefs.GetString("PrefsKeys") + "|edited");
            });
            Assert.Single(Harness.Lines("Exterminatus: saved progress wiped"));
            Assert.True(Harness.Logged("Analytics: event Misc / Cheating"));
            Assert.Contains(Harness.Field<System.Collections.Generic.List<MessageBox.Message>>(MessageBox.GetInstance(), "Messages"), m => m.MessageText == "Cheating detected! Have fun!");
            Assert.Equal(new[] { 0, 0 }, new[] { PlayerDataManager.XP, PlayerDataManager.CurrentLevel });
            Assert.False(ObscuredPrefs.HasKey("Level_Kill") || ObscuredPrefs.HasKey("weapon_rifle_scope") || ObscuredPrefs.HasKey("PrefsKeys"));
            // Quality and music settings survive the wipe, with music kept at -5 unchanged.
            Assert.Equal(1, PlayerDataManager.QualityLevel);
            Assert.Equal(-5f, PlayerDataManager.MusicLevel);
        }

        /// <summary>Health changed in memory is caught at its next read: the player is killed and progress wiped.</summary>
        [Fact]
        public void HealthEditedInMemoryKillsThePlayerAndWipes()
        {
            Harness.Level(0, () => { PlayerDataManager.Tutorial = false; PlayerDataManager.XP = 3000; });
            Agent_Human player = Harness.Find<Agent_Human>();
            var field = typeof(Agent_Human).GetField("_PlayerHealth", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // The private ObscuredInt is read, tampered to 999 and written back through
            // reflection.
            field.SetValue(player, ((ObscuredInt)field.GetValue(player)).TestTamper(999));
            // The tampered value is returned at once, and the penalty follows within half a
            // second.
            Assert.Equal(999, player.Health);
            Harness.Wait(0.5f);
            Assert.Equal(0, player.Health);
            Assert.True(Harness.Logged("Exterminatus"));
            Assert.Equal(0, PlayerDataManager.XP);
        }
    }
}
