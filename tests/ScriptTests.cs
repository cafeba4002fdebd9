/*
 * Tests ScriptEditor, which turns the designer's script lines into ScriptEntry steps. When a level
 * resumes at a saved checkpoint, ScriptEditor replays the earlier steps. Steps reads the private
 * LevelScript list, and Parse invokes the private Parse method, both through Harness reflection,
 * so the tests can check each step's Method, typed Data and isSkippable flag. Replay is verified
 * through the ScriptEditor lines in the Harness log and the player's final position.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using M = ScriptEditor.Methods;
using Entry = ScriptEditor.ScriptEntry;

namespace Tests
{
    /// <summary>The story script (ScriptEditor): parsing the designer's steps and resuming at a checkpoint.</summary>
    public class ScriptTests
    {
        static List<Entry> Steps(ScriptEditor s) => Harness.Field<List<Entry>>(s, "LevelScript");

        static Entry Parse(ScriptEditor s, M method, string input)
        {
            int before = Steps(s).Count;
            Harness.Call(s, "Parse", method, input);
            // Parse appends at most one entry. If the count did not grow, the input was a comment
            // or was rejected, and the helper returns null.
            return Steps(s).Count > before ? Steps(s)[before] : null;
        }

        /// <summary>Comments drop out; only scene-state steps and doctor spawns are replayed; data is null, bool, float, vectors or the name as written.</summary>
        [Fact]
        public void ParseTypesTheDataAndMarksWhatReplaySkips()
        {
            Harness.Level(0, () => PlayerDataManager.Tutorial = false);
            ScriptEditor s = Harness.Find<ScriptEditor>();
            List<Entry> steps = Steps(s);
            // Exactly one line of the level script produces no step.
            Assert.Equal(s.script.Count - 1, steps.Count);
            Entry tip = steps.Find(e => e.Method == "ShowFireTip"), line = steps.Find(e => e.Method == "ShowDialogue");
            Entry spawn = steps.Find(e => e.Method == "StartSpawn"), unlock = steps.Find(e => e.Method == "UnlockDoor");
            Assert.Equal(new object[] { null, true }, new[] { tip.Data, tip.isSkippable });
            Assert.Equal(new object[] { 0f, true }, new[] { line.Data, line.isSkippable });
            Assert.Equal(new object[] { null, false }, new[] { spawn.Data, spawn.isSkippable });
            Assert.Equal(new object[] { "Door_Office", false }, new[] { unlock.Data, unlock.isSkippable });
            Assert.False(steps.Find(e => e.Method == "SpawnDoctorZombie").isSkippable);
            Assert.True(steps.Find(e => e.Method == "SpawnWorkerZombie").isSkippable);
            Assert.True(steps.Find(e => e.Method == "Checkpoint1").isSkippable);

            // Bool data is read without regard to case.
            Assert.Equal(true, Parse(s, M.ShowObject, "TRUE").Data);
            Assert.Equal(false, Parse(s, M.ShowObject, "false").Data);
            Assert.Equal(7f, Parse(s, M.ShowDialogue, "7").Data);
            // A dot separates components rather than marking a decimal, so "1.5" becomes the
            // two-part Vector2(1, 5).
            Assert.Equal(new Vector2(1, 5), Parse(s, M.GoTo, "1.5").Data);
            // Commas and dots are both separators: three parts give a Vector3, and four parts give
            // no entry at all.
            Assert.Equal(new Vector3(1, 2, 3), Parse(s, M.GoTo, "1,2.3").Data);
            Assert.Null(Parse(s, M.GoTo, "1,2,3,4"));
            Assert.Null(Parse(s, M.Comment, "Door"));
        }

        /// <summary>Resuming replays the non-skippable steps before the checkpoint, stands the player at its marker and runs it again.</summary>
        [Fact]
        public void CheckpointReplaysSceneStepsAndPlacesThePlayer()
        {
            Harness.Level(0, () => { PlayerDataManager.CurrentLevel = 0; PlayerDataManager.CurrentLevelCheckpoint = 2; PlayerDataManager.Tutorial = false; });
            Assert.Empty(Harness.Errors());
            // Resuming at checkpoint 2 runs the Checkpoint2 step itself again after the earlier
            // scene steps.
            foreach (string replayed in new[] { "Unlock Door_Office", "Spawn Doctor Zombie at SP_Script_1", "Show Keycard", "Destroy Debris", "Checkpoint2 reached" })
            {
                Assert.True(Harness.Logged("ScriptEditor " + replayed), replayed);
            }
            // Skippable steps, including the earlier Checkpoint1, leave no log line.
            foreach (string skipped in new[] { "Show dialogue 0", "GoTo Checkpoint_A", "Checkpoint1 reached" })
            {
                Assert.False(Harness.Logged("ScriptEditor " + skipped), skipped);
            }
            Assert.Null(Harness.Obj("Debris"));
            Vector3 player = GameObject.FindGameObjectWithTag("Player").transform.position;
            CharacterController cc = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterController>();
            // Z is compared to one decimal place.
            Assert.Equal(Harness.Obj("Checkpoint_B").transform.position.z, player.z, 1);
            // Y equals half the controller's height minus its center offset, which puts the bottom
            // of the capsule at height 0.
            Assert.Equal(cc.height / 2 - cc.center.y, player.y, 1);
            Assert.Equal(2, PlayerDataManager.CurrentLevelCheckpoint);
        }

        /// <summary>A checkpoint of another level is dropped (the script starts over); an unknown checkpoint number replays nothing.</summary>
        [Theory]
        [InlineData(12, 0)]
        [InlineData(5, 5)]
        public void ForeignOrUnknownCheckpointStartsFromTheFirstStep(int saved, int after)
        {
            Harness.Level(0, () => { PlayerDataManager.CurrentLevel = 0; PlayerDataManager.CurrentLevelCheckpoint = saved; PlayerDataManager.Tutorial = false; });
            // A saved 12 is reset to 0, while 5 is kept even though no step matches it. In both
            // cases the first dialogue shows and no Unlock step replays.
            Assert.Equal(after, PlayerDataManager.CurrentLevelCheckpoint);
            Assert.True(Harness.Logged("ScriptEditor Show dialogue 0"));
            Assert.False(Harness.Logged("ScriptEditor Unlock"));
        }
    }
}
