using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: plays the engine's part for a player, one command a line from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefs = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--prefs" && i + 1 < args.Length)
                {
                    prefs = args[++i];
                }
            }

            Game.Setup();
            if (prefs != null)
            {
                Host.PrefsFile = prefs;
            }
            Host.Start();

            string line;
            while (!Host.Quit && (line = Console.ReadLine()) != null)
            {
                if (!Commands.Run(line))
                {
                    break;
                }
            }
            if (Host.Quit)
            {
                Console.WriteLine("(the game quit)");
            }
            else
            {
                // End of input or "quit": the app closes (OnApplicationQuit, prefs saved).
                Application.Quit();
                Host.Step();
            }
            return 0;
        }
    }
}
