/*
 * Reads text commands one at a time and turns them into player input on the running game. Run
 * echoes the line, splits it into words, dispatches on the first word and returns whether play
 * continues. Exceptions from a command are logged instead of ending the loop, including those
 * thrown inside methods called through reflection. tap searches Build.Wired for a live button by
 * its "Type.Method" key. set and screen find visible sliders, toggles and dropdowns by object name
 * or by a Text label in the same row. stick and look write both InputAxisWrapper and Host's axes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Opencoding.Console;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The player's input, one command a line: taps on wired buttons, UI controls, touch sticks,
    /// the debug console, time, network and a look at the screen.
    /// </summary>
    public static class Commands
    {
        /// <summary>Runs one command; false once the game should stop (quit or Application.Quit).</summary>
        public static bool Run(string line)
        {
            // A null line counts as empty. Splitting with a null separator array splits on any
            // whitespace and drops empty entries, so "tap   X" gives two words.
            line = (line ?? string.Empty).Trim();
            Console.WriteLine("> " + line);
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
            {
                // Blank lines and lines starting with # are comments: nothing runs, and the result
                // only reflects Host.Quit.
                return !Host.Quit;
            }
            // rest is the line after the command word with its inner spacing kept, so "set Music
            // Volume 0.5" gives "Music Volume 0.5".
            string rest = line.Substring(w[0].Length).Trim();
            try
            {
                switch (w[0])
                {
                    // With three or more words, the argument is everything after the key, so "tap
                    // T.M a b" passes "a b". With two words the argument is null, and any wired
                    // argument matches.
                    case "tap": Tap(w.Length > 1 ? w[1] : string.Empty, w.Length > 2 ? rest.Substring(w[1].Length).Trim() : null); break;
                    case "set": Set(rest); break;
                    case "stick": Stick(Num(w, 1), Num(w, 2)); break;
                    case "look": Look(Num(w, 1), Num(w, 2)); break;
                    case "console": DebugConsole.RunCommand(rest); break;
                    // A missing number reaches Host.Run as 0 through Num.
                    case "wait": Host.Run(Num(w, 1)); break;
                    case "offline": Reach(NetworkReachability.NotReachable); break;
                    case "online": Reach(NetworkReachability.ReachableViaLocalAreaNetwork); break;
                    case "screen": Screen(); break;
                    // Returns false directly, without consulting Host.Quit.
                    case "quit": return false;
                    default: Say("unknown command: " + w[0] + " (tap, set, stick, look, console, wait, offline, online, screen, quit)"); break;
                }
            }
            catch (Exception e)
            {
                // Methods reached through MethodInfo.Invoke, as in Build.Wire, throw a
                // TargetInvocationException that wraps the real error. The inner exception is
                // logged so the message names the actual failure.
                Debug.LogException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            return !Host.Quit;
        }

        static void Say(string text)
        {
            Console.WriteLine(text);
        }

        static float Num(string[] w, int i)
        {
            // Missing words read as 0. A word that is not a number throws FormatException, which
            // Run catches and logs. The invariant culture keeps "0.5" meaning one half whatever
            // the machine's locale.
            return w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : 0f;
        }

        /// <summary>Taps the first active, interactable button wired to TYPE.METHOD (and ARG when given).</summary>
        static void Tap(string key, string arg)
        {
            foreach (KeyValuePair<Button, string> wired in Build.Wired.ToArray())
            {
                Button b = wired.Key;
                // Destroyed buttons compare equal to null under Unity's overloaded ==, so stale
                // entries are skipped, as are hidden and non-interactable buttons. The earliest
                // wired match wins.
                if (b == null || !b.isActiveAndEnabled || !b.interactable)
                {
                    continue;
                }
                // The key is split at its first space into method and argument, so
                // "Agent_Human.NextWeapon" has a null argument and "Type.Method 2" has the
                // argument "2".
                int space = wired.Value.IndexOf(' ');
                string method = space < 0 ? wired.Value : wired.Value.Substring(0, space);
                string wiredArg = space < 0 ? null : wired.Value.Substring(space + 1);
                // Both comparisons are exact and case-sensitive.
                if (method == key && (arg == null || arg == wiredArg))
                {
                    Say("tapped " + b.name + " (" + wired.Value + ")");
                    // Invoking onClick runs every listener on the button. A button wired twice,
                    // like Exit or Start in GameplayScene, therefore runs both methods whichever
                    // of its two keys was tapped.
                    b.onClick.Invoke();
                    return;
                }
            }
            Say("no active button for " + key + (arg == null ? string.Empty : " " + arg));
        }

        /// <summary>"set NAME VALUE": NAME may have spaces; VALUE is the last word.</summary>
        static void Set(string rest)
        {
            // The value is the last word: "Music Volume 0.5" splits at its last space into name
            // "Music Volume" and value "0.5". A single word has no space and prints the usage
            // line.
            int last = rest.LastIndexOf(' ');
            if (last < 0)
            {
                Say("usage: set NAME VALUE");
                return;
            }
            string name = rest.Substring(0, last).Trim(), value = rest.Substring(last + 1);
            Selectable control = FindControl(name);
            if (control == null)
            {
                Say("no visible slider, toggle or dropdown " + name);
                return;
            }
            if (!control.interactable)
            {
                Say(name + " is not interactable");
                return;
            }
            // Assigning value, isOn or the dropdown's value through the property fires the
            // control's change event, as a drag or click would. Toggle accepts "1", "on" or "true"
            // in any case as on; anything else turns it off.
            if (control is Slider)
            {
                ((Slider)control).value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (control is Toggle)
            {
                ((Toggle)control).isOn = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "on";
            }
            else
            {
                Dropdown d = (Dropdown)control;
                // An option's text is tried first, then the value as an index. "set Quality 2"
                // picks an option whose text is "2" if one exists, else index 2. A non-number
                // throws and is logged by Run.
                int i = d.options.FindIndex(o => o.text == value);
                d.value = i >= 0 ? i : int.Parse(value);
            }
            Say("set " + name + " = " + value);
        }

        /// <summary>A visible Slider, Toggle or Dropdown named NAME, or in the row holding a Text that reads NAME.</summary>
        static Selectable FindControl(string name)
        {
            List<Selectable> all = Controls();
            // An exact GameObject name such as "ClipSlider" wins over any label.
            Selectable named = all.Find(s => s.name == name);
            if (named != null)
            {
                return named;
            }
            // Otherwise a Text reading the name marks its parent as the row, and the first control
            // anywhere below that row is returned. This matches settings rows, where Label, Slider
            // and Toggle are siblings.
            foreach (Text label in Object.FindObjectsOfType<Text>())
            {
                if (label.enabled && label.text == name && label.transform.parent != null)
                {
                    Selectable inRow = all.Find(s => Under(s.transform, label.transform.parent));
                    if (inRow != null)
                    {
                        return inRow;
                    }
                }
            }
            return null;
        }

        static bool Under(Transform t, Transform row)
        {
            // Counts t itself, so a control that is the row object also matches.
            for (; t != null; t = t.parent)
            {
                if (t == row)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Visible sliders, toggles and dropdowns.</summary>
        static List<Selectable> Controls()
        {
            List<Selectable> all = new List<Selectable>();
            // Sliders are added first, then toggles, then dropdowns, so Find returns a slider
            // before a toggle when both match.
            all.AddRange(Object.FindObjectsOfType<Slider>());
            all.AddRange(Object.FindObjectsOfType<Toggle>());
            all.AddRange(Object.FindObjectsOfType<Dropdown>());
            // FindObjectsOfType already skips inactive objects; this also drops disabled
            // components.
            all.RemoveAll(s => !s.isActiveAndEnabled);
            return all;
        }

        /// <summary>The left touch stick: InputAxisWrapper reads these while keyboard input is off.</summary>
        static void Stick(float h, float v)
        {
            InputAxisWrapper.Horizontal = h;
            InputAxisWrapper.Vertical = v;
            // LeftTouch stays on while either axis is nonzero, so "stick 0 0" releases the stick.
            InputAxisWrapper.LeftTouch = h != 0f || v != 0f;
            Host.SetAxis("Horizontal", h);
            Host.SetAxis("Vertical", v);
            Say("stick " + h.ToString(CultureInfo.InvariantCulture) + " " + v.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The right side drag: offsets from where the touch began; 0 0 lifts the finger.</summary>
        static void Look(float x, float y)
        {
            InputAxisWrapper.MouseX = x;
            InputAxisWrapper.MouseY = y;
            // As with the stick, "look 0 0" clears RightTouch as well as both axes.
            InputAxisWrapper.RightTouch = x != 0f || y != 0f;
            Host.SetAxis("Mouse X", x);
            Host.SetAxis("Mouse Y", y);
            Say("look " + x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture));
        }

        static void Reach(NetworkReachability reachability)
        {
            Host.Reachability = reachability;
            Say("network " + reachability);
        }

        /// <summary>Every visible text, the controls' values, then what is playing.</summary>
        static void Screen()
        {
            foreach (Text t in Object.FindObjectsOfType<Text>())
            {
                if (t.enabled && !string.IsNullOrEmpty(t.text))
                {
                    // Texts named "Label" print only their text; others print as "name: text".
                    // Newlines become " / " so each text stays on one output line.
                    Say("  " + (t.name == "Label" ? string.Empty : t.name + ": ") + t.text.Replace("\n", " / "));
                }
            }
            foreach (Selectable c in Controls())
            {
                // The caption is a sibling named "Label" under the control's parent, as in the
                // settings rows. Without one, or when it is empty, the control's own name is
                // shown.
                Transform label = c.transform.parent != null ? c.transform.parent.Find("Label") : null;
                Text text = label != null ? label.GetComponent<Text>() : null;
                // Sliders show up to two decimals (1/3 prints as 0.33), toggles show on or off,
                // and dropdowns show the selected option's text, or "-" when there are no options.
                string value = c is Slider ? ((Slider)c).value.ToString("0.##", CultureInfo.InvariantCulture)
                    : c is Toggle ? (((Toggle)c).isOn ? "on" : "off")
                    : ((Dropdown)c).options.Count > 0 ? ((Dropdown)c).options[((Dropdown)c).value].text : "-";
                Say("  [" + (text != null && text.text.Length > 0 ? text.text : c.name) + " = " + value + (c.interactable ? "]" : "] (locked)"));
            }
            foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>())
            {
                // Only sources actually playing a clip are listed, with position and clip length
                // in seconds to one decimal.
                if (a.isPlaying && a.clip != null)
                {
                    Say("  playing " + a.clip.name + " (" + a.name + ") " + a.time.ToString("0.0", CultureInfo.InvariantCulture) + "/" + a.clip.length.ToString("0.0", CultureInfo.InvariantCulture) + " s");
                }
            }
        }
    }
}
