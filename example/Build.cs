/*
 * Creates GameObjects and UI widgets in code, and wires buttons to script methods by name through
 * reflection. Obj is the base for plain objects and Ui is the base for RectTransform objects.
 * Text, Image, Slider, Toggle, Dropdown and Button each add one component to a fresh Ui object.
 * Wire adds a click listener that finds and invokes the method at click time. It also records the
 * button under a "Type.Method arg" key in the shared Wired list, which Commands.Tap searches when
 * a command taps a button.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Small helpers the scene builders share: objects, UI widgets and buttons wired to a script's method,
    /// as the Unity editor would have set them up.
    /// </summary>
    public static class Build
    {
        /// <summary>Every button wired by the builders, with the "Type.Method" it calls.</summary>
        public static readonly List<KeyValuePair<Button, string>> Wired = new List<KeyValuePair<Button, string>>();

        /// <summary>
        /// Parents with worldPositionStays false, so position is taken as local to the parent, or
        /// as a world position when there is no parent. A null tag keeps the object's default tag,
        /// and layer defaults to 0.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3), string tag = null, int layer = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            if (tag != null)
                go.tag = tag;
            go.layer = layer;
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
        {
            return Obj(name, parent, position).AddComponent<T>();
        }

        /// <summary>
        /// The RectTransform is given at construction. With active false the object is built and
        /// then deactivated, so components added to it afterwards stay inactive until something
        /// shows it.
        /// </summary>
        public static GameObject Ui(string name, Transform parent, bool active = true)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            Text t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent)
        {
            return Ui(name, parent).AddComponent<Image>();
        }

        /// <summary>A button whose click calls target.method(arg), like a persistent listener set in the inspector.</summary>
        public static Button Button(string name, Transform parent, Component target, string method, object arg = null)
        {
            Button b = Ui(name, parent).AddComponent<Button>();
            Wire(b, target, method, arg);
            return b;
        }

        public static void Wire(Button b, Component target, string method, object arg = null)
        {
            Type type = target.GetType();
            b.onClick.AddListener(() =>
            {
                // The method is looked up on every click, not at wiring time, so a wrong name only
                // throws MissingMethodException when the button is pressed.
                MethodInfo m = FindMethod(type, method, arg);
                object value = arg;
                // A non-null arg is converted to the single parameter's type, so the string "2"
                // becomes 2 for an int parameter. A zero-parameter method gets null as its
                // argument array.
                if (m.GetParameters().Length == 1 && arg != null)
                    value = Convert.ChangeType(arg, m.GetParameters()[0].ParameterType);
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
            });
            // The key uses the target's runtime type name, e.g. "Agent_Human.NextWeapon", or
            // "Type.Method 2" when an arg is given. Commands.Tap splits it at the first space.
            Wired.Add(new KeyValuePair<Button, string>(b, type.Name + "." + method + (arg == null ? "" : " " + arg)));
        }

        public static MethodInfo FindMethod(Type type, string method, object arg)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            // Walks from the runtime type up through its base types, listing only each level's own
            // declarations, so a derived type's method wins over a base method of the same name. A
            // match needs one parameter when arg is given and none otherwise, and the first hit in
            // GetMethods' order is returned.
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                    if (m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1))
                        return m;
            // Reached when no type in the chain declares a method with that name and parameter
            // count.
            throw new MissingMethodException(type.Name, method);
        }

        public static Slider Slider(string name, Transform parent, float min = 0f, float max = 1f)
        {
            Slider s = Ui(name, parent).AddComponent<Slider>();
            s.minValue = min;
            s.maxValue = max;
            return s;
        }

        public static Toggle Toggle(string name, Transform parent)
        {
            return Ui(name, parent).AddComponent<Toggle>();
        }

        public static Dropdown Dropdown(string name, Transform parent, params string[] options)
        {
            Dropdown d = Ui(name, parent).AddComponent<Dropdown>();
            // Options are appended in the order given, so option index i is the i-th string.
            foreach (string o in options)
                d.options.Add(new Dropdown.OptionData(o));
            return d;
        }

        public static T Collider<T>(GameObject go, bool trigger = false) where T : Collider
        {
            T c = go.AddComponent<T>();
            c.isTrigger = trigger;
            return c;
        }
    }
}
