/*
 * Checks automatic quality detection and the settings menu by starting a fresh world through
 * Harness, with hardware values or saved prefs set in the callback that runs after Game.Setup and
 * before Host.Start. Each test then waits a tenth of a second and reads the outcome from
 * GraphicsOptimizer, PlayerDataManager, QualitySettings, the log and the settings rows. The
 * settings test also applies changes with the player's set commands and checks that each one is
 * saved and reaches the scene and the audio mixer.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using P = GraphicsOptimizer.Performance;

namespace Tests
{
    /// <summary>Quality detection (GraphicsOptimizer) and the settings rows (Settings).</summary>
    public class DeviceTests
    {
        /// <summary>The weakest of memory, video memory and screen decides (1/32 tolerance); too few cores or a single-threaded GPU force Low.</summary>
        [Theory]
        [InlineData(496, 1024, 1920, 4, true, P.High)]
        [InlineData(495, 1024, 1920, 4, true, P.Medium)]
        [InlineData(239, 1024, 1920, 4, true, P.Low)]
        [InlineData(4096, 123, 1920, 4, true, P.Medium)]
        [InlineData(4096, 59, 1920, 4, true, P.Low)]
        [InlineData(4096, 1024, 1023, 4, true, P.Medium)]
        [InlineData(4096, 1024, 511, 4, true, P.Low)]
        [InlineData(4096, 1024, 1920, 1, true, P.Low)]
        [InlineData(4096, 1024, 1920, 0, true, P.High)]
        [InlineData(4096, 1024, 1920, 4, false, P.Low)]
        public void AutoQualityTakesTheWeakestBandAndIsSaved(int memory, int video, int side, int cores, bool multithreaded, P expected)
        {
            // The hardware values go in the prefs callback because Harness.Start runs it after
            // Game.Setup and before Host.Start, so detection at start already sees them.
            Harness.Start(() =>
            {
                // Each data row changes one factor from a strong baseline (4096 memory, 1024 video
                // memory, 1920 wide, 4 cores, multithreaded); 496 memory still rates High while
                // 495 drops to Medium, so such pairs of rows sit on both sides of a band edge.
                Host.SystemMemorySize = memory;
                Host.GraphicsMemorySize = video;
                Host.ScreenWidth = side;
                // Only the width comes from the data and the height is half of it; with the other
                // factors high, 1920 stays High, 1023 gives Medium and 511 gives Low.
                Host.ScreenHeight = side / 2;
                // A count of 0 leaves High while 1 forces Low.
                Host.ProcessorCount = cores;
                // A GPU that is not multithreaded forces Low whatever the other factors are.
                Host.GraphicsMultiThreaded = multithreaded;
            });
            Harness.Wait(0.1f);
            GraphicsOptimizer g = GraphicsOptimizer.GetInstance();
            Assert.Equal(expected, g.PerformanceLevel);
            // The level is saved as the enum's number, so the cast value is what QualityLevel must
            // hold after detection.
            Assert.Equal((int)expected, PlayerDataManager.QualityLevel);
            // The texture limit drops mip levels: High keeps full textures (0), Medium halves them
            // (1), Low quarters them (2).
            Assert.Equal(expected == P.Low ? 2 : expected == P.Medium ? 1 : 0, QualitySettings.masterTextureLimit);
            // Only Low limits skinned meshes, which the arena also reads when it sets its enemy
            // cap.
            Assert.Equal(expected == P.Low, g.isLimitSkinnedMeshes);
        }

        /// <summary>A saved preset skips detection (Very high also turns anti-aliasing off); an unknown one applies nothing.</summary>
        [Theory]
        [InlineData(3, 3, 0)]
        [InlineData(7, 7, 4)]
        public void SavedQualitySkipsDetection(int saved, int after, int antiAliasing)
        {
            // Anti-aliasing is set to 4 before start so that the Very high preset (3) visibly
            // turns it off to 0, while the unknown preset 7 leaves both the saved value and the 4
            // as they were.
            Harness.Start(() => { PlayerDataManager.QualityLevel = saved; QualitySettings.antiAliasing = 4; });
            Harness.Wait(0.1f);
            // Detection logs the core count, so the line's absence shows that a saved preset
            // skipped detection entirely.
            Assert.False(Harness.Logged("GraphisOptimizer Cores count"));
            Assert.Equal(after, PlayerDataManager.QualityLevel);
            Assert.Equal(antiAliasing, QualitySettings.antiAliasing);
            // Only preset 3 logs its Very high line; 7 matches no preset and logs nothing of it.
            Assert.Equal(saved == 3, Harness.Logged("GraphisOptimizer Very high"));
        }

        /// <summary>Rows in field order from the saved values, seasonal toggles only in their date windows; a change is saved and applied.</summary>
        [Fact]
        public void SettingsRowsShowSavedValuesAndApplyChanges()
        {
            // Non-default saved values (sensitivity 2, anti-aliasing on, quality 1) let the rows
            // prove they show the saves.
            Harness.Start(() => { PlayerDataManager.SensitivityLevel = 2; PlayerDataManager.AA = true; PlayerDataManager.QualityLevel = 1; });
            Harness.Wait(0.1f);
            Settings settings = Harness.Find<Settings>();
            // The rows are built beside the row template, so its parent holds the whole list.
            Transform list = settings.RowTemplate.transform.parent;
            // Only active children count, in sibling order, and each row's label is its first
            // Text, so section headers such as graphics appear as rows too.
            string[] rows = list.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<Text>().text).ToArray();
            DateTime now = DateTime.Now;
            // The seasonal toggles are expected only inside their windows, worked out from today's
            // date the same way, so the test passes on any day; outside both windows there are 12
            // rows.
            string[] expected = new[] { "graphics", "Quality", "Antialiasing", "audio", "Music volume", "Sound volume", "control", "Sensitivity", "Auto fire", "game", "Radar", "Tutorial mode" }
                .Concat(now.Month == 10 && now.Day >= 24 ? new[] { "Halloween mod" } : new string[0])
                .Concat((now.Month == 12 && now.Day >= 18) || (now.Month == 1 && now.Day <= 7) ? new[] { "Chrismas mod" } : new string[0]).ToArray();
            Assert.Equal(expected, rows);
            // Each row adds 60 to the list's height: 12 rows make 720, and 13 in a seasonal window
            // make 780.
            Assert.Equal(60f * rows.Length, list.GetComponent<RectTransform>().sizeDelta.y);
            Slider quality = Row(list, "Quality").GetComponentInChildren<Slider>();
            // The quality slider spans the three levels 0 to 2 and starts at the saved 1.
            Assert.Equal(new[] { 0f, 2f, 1f }, new[] { quality.minValue, quality.maxValue, quality.value });
            // The quality row carries a toggle that stays inactive; the true argument lets
            // GetComponentInChildren find it although it is off.
            Assert.False(Row(list, "Quality").GetComponentInChildren<Toggle>(true).gameObject.activeSelf);
            Assert.Equal(2f, Row(list, "Sensitivity").GetComponentInChildren<Slider>().value);
            Assert.True(Row(list, "Antialiasing").GetComponentInChildren<Toggle>().isOn);

            // Each set command finds a row by its label and applies the value as the player would.
            Harness.Run("set Quality 0", "set Auto fire on", "set Music volume -10", "set Radar off");
            Assert.Equal(0, PlayerDataManager.QualityLevel);
            // Quality 0 is Low, so the texture limit becomes 2 at once.
            Assert.Equal(2, QualitySettings.masterTextureLimit);
            Assert.True(PlayerDataManager.AutoFire);
            // Auto fire on hides the right fire button.
            Assert.False(settings.FireButton_Right.activeSelf);
            Assert.Equal(-10f, PlayerDataManager.MusicLevel);
            float music;
            // The mixer is reached through its Master group; FindObjectsOfTypeAll also returns
            // assets and inactive objects, and GetFloat returns false when Music is not an exposed
            // parameter.
            Assert.True(Resources.FindObjectsOfTypeAll<AudioMixerGroup>().First(m => m.name == "Master").audioMixer.GetFloat("Music", out music));
            Assert.Equal(-10f, music);
            Assert.False(PlayerDataManager.Radar);
            // Radar off saves false and deactivates the radar camera.
            Assert.False(settings.RadarCamera.activeSelf);
        }

        /// <summary>
        /// Returns the first active row whose label matches; First throws when no row has the
        /// label, so the test fails at that lookup.
        /// </summary>
        static Transform Row(Transform list, string label)
        {
            return list.Cast<Transform>().First(t => t.gameObject.activeSelf && t.GetComponentInChildren<Text>().text == label);
        }
    }
}
