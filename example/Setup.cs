/*
 * Clears the host, the wiring list and the static input values, then registers the prefabs and
 * maps each scene name to the method that builds it.
 */
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Registers the game's resources and scenes with the host, in build order.
    /// </summary>
    public static class Game
    {
        public static void Setup()
        {
            Host.Reset();
            Build.Wired.Clear();
            // These axis and touch fields are static, so they would keep values from an earlier
            // Setup; zeroing them starts with no input held.
            InputAxisWrapper.Horizontal = InputAxisWrapper.Vertical = 0f;
            InputAxisWrapper.MouseX = InputAxisWrapper.MouseY = 0f;
            InputAxisWrapper.LeftTouch = InputAxisWrapper.RightTouch = false;

            Prefabs.RegisterAll();
            Host.RegisterScene("MainMenu", MenuScene.Build);
            Host.RegisterScene("Level_Story", LevelScenes.BuildStory);
            Host.RegisterScene("Level_Kill", LevelScenes.BuildKill);
            Host.RegisterScene("Level_Timed", LevelScenes.BuildTimed);
            Host.RegisterScene("Level_Arena", LevelScenes.BuildArena);
            Host.RegisterScene("_MainGameplay", GameplayScene.Build);
        }
    }
}
