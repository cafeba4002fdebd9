using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static: one world at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts a fresh game as the example host does (Game.Setup, saved prefs, Host.Start) and drives it with
    /// the player's commands. Every test begins with Harness.Start or Harness.Level.
    /// </summary>
    public static class Harness
    {
        /// <summary>A fresh world with the menu loaded; prefs (PlayerDataManager values) are set before it starts.</summary>
        public static void Start(Action prefs = null)
        {
            Wipe();
            Game.Setup();
            Host.EchoLog = false;
            prefs?.Invoke();
            Host.Start();
            Host.Step();
        }

        /// <summary>A fresh game in level ID of the menu's list (0 story, 1 kill, 2 timed, 3 arena), once the gameplay scene is loaded.</summary>
        public static void Level(int id, Action prefs = null)
        {
            Start(prefs);
            Run("tap Levels_Manager.LoadLevel " + id);
            for (int i = 0; i < 300 && !Loaded; i++)
            {
                Host.Step();
            }
            Assert.True(Loaded, "gameplay did not load: " + string.Join("\n", Host.LogLines.Where(l => l.StartsWith("[E")).Take(5)));
            Host.Step();
            Host.Step();
        }

        static bool Loaded
        {
            get
            {
                LoadGameplayComponent l = Object.FindObjectOfType<LoadGameplayComponent>();
                return l != null && l.isLoaded;
            }
        }

        /// <summary>Runs the player's commands (tap, set, stick, look, console, wait, offline, online, screen).</summary>
        public static void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Run(line);
            }
        }

        public static void Wait(float seconds)
        {
            Host.Run(seconds);
        }

        public static List<string> Log => Host.LogLines;

        /// <summary>Log lines containing the text (from the given line on).</summary>
        public static List<string> Lines(string text, int from = 0)
        {
            return Host.LogLines.Skip(from).Where(l => l.Contains(text)).ToList();
        }

        public static bool Logged(string text, int from = 0)
        {
            return Lines(text, from).Count > 0;
        }

        /// <summary>Errors and exceptions logged (from the given line on).</summary>
        public static List<string> Errors(int from = 0)
        {
            return Host.LogLines.Skip(from).Where(l => l.StartsWith("[Error]") || l.StartsWith("[Exception]") || l.Contains("Exception:")).ToList();
        }

        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static GameObject Obj(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>Calls a private member of the game (a rule that no button reaches).</summary>
        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try
            {
                return m.Invoke(m.IsStatic ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        /// <summary>
        /// Ends the last test's world: static handlers on its objects are dropped and the singletons' quit
        /// flags go back (Game.Setup's Host.Reset then destroys the objects).
        /// </summary>
        static void Wipe()
        {
            Assembly[] game = { typeof(Agent_Human).Assembly, typeof(Object).Assembly, typeof(Game).Assembly };
            foreach (Type t in game.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Delegate d = typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral && !f.IsInitOnly ? f.GetValue(null) as Delegate : null;
                    if (d != null)
                    {
                        f.SetValue(null, d.GetInvocationList().Where(x => !(x.Target is Object)).Aggregate((Delegate)null, Delegate.Combine));
                    }
                }
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                {
                    FieldInfo quitting = b.IsGenericType ? b.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic) : null;
                    quitting?.SetValue(null, false);
                }
            }
            I2.Loc.LocalizationManager.Terms.Clear();
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
            CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.StopDetection();
            AndroidDialog.Answer = AndroidDialogResult.YES;
        }
    }
}
