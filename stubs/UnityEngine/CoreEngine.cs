// Stand-in's engine internals (not Unity's): waking and disabling, destroying, message dispatch by reflection, Instantiate copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// Runs the object life cycle, message dispatch and Instantiate over the shared Host lists.
        /// Activation walks a GameObject's components and then its live children, activating each
        /// component not yet live, and stops if a callback turns the object off. Destruction first
        /// deactivates and unhooks the object from its parent, then calls OnDestroy only on
        /// behaviours that had woken and drops their coroutines and pending invokes. Messages are
        /// looked up by reflection per type and name and cached, and a returned IEnumerator is
        /// started as a coroutine. Clone builds the copy while target points at the limbo scene so
        /// nothing wakes, then copies fields with references into the source tree remapped to the
        /// copies, and activates the root only if it is live and no builder is running.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Coroutine finished = new Coroutine { done = true };
        static readonly Dictionary<KeyValuePair<Type, string>, List<MethodInfo>> messages = new Dictionary<KeyValuePair<Type, string>, List<MethodInfo>>();

        // ---- life cycle ----
        // Nothing wakes while a scene or prefab builder runs (target set); a scene wakes when its builder returns.

        internal static void LiveChanged(GameObject g, bool wasLive)
        {
            bool now = g.Live;
            if (wasLive && !now) Deactivate(g);
            else if (!wasLive && now && target == null) Activate(g);
        }

        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (!g.Live) return;
                if (!c.destroyed && !c.hierLive) ActivateComponent(c);
            }
            foreach (Transform t in g.transform.children.ToArray()) if (t.go.Live) Activate(t.go);
        }

        internal static void ActivateComponent(Component c)
        {
            bool first = !c.awoken;
            c.awoken = c.hierLive = true;
            c.Activated(first);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (!c.hierLive) continue;
                c.hierLive = false;
                c.Deactivated();
            }
            foreach (Transform t in g.transform.children.ToArray()) Deactivate(t.go);
        }

        // OnDisable for what was live, then OnDestroy for what woke.
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            var g = o as GameObject;
            var c = o as Component;
            if (g != null)
            {
                Deactivate(g);
                Transform p = g.transform.parentT;
                if (p != null) p.children.RemoveAll(t => ReferenceEquals(t, g.transform));
                DestroyTree(g);
            }
            else if (c is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (c != null)
            {
                if (c.hierLive) { c.hierLive = false; c.Deactivated(); }
                DestroyComponent(c);
                c.go.comps.RemoveAll(x => ReferenceEquals(x, c));
            }
            else
            {
                o.destroyed = true;
                assets.RemoveAll(x => ReferenceEquals(x, o));
            }
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) DestroyComponent(c);
            foreach (Transform t in g.transform.children.ToArray()) DestroyTree(t.go);
            g.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.awoken) mb.Call("OnDestroy");
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(x => ReferenceEquals(x.owner, mb));
            }
            c.destroyed = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            coroutines.RemoveAll(x => { if (ReferenceEquals(x.owner, owner) && match(x)) x.done = true; return x.done; });
        }

        // ---- messages ----

        // Methods named 'name' with at most one parameter, most derived class first, any visibility.
        static List<MethodInfo> Candidates(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            List<MethodInfo> l;
            if (messages.TryGetValue(key, out l)) return l;
            l = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(All))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
            }
            return messages[key] = l;
        }

        internal static MethodInfo FindMessage(Type type, string name, bool hasValue, object value)
        {
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) return m;
                Type pt = ps[0].ParameterType;
                if (hasValue ? (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) : ps[0].HasDefaultValue) return m;
            }
            return null;
        }

        internal static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (args == null && ps.Length == 1) args = new[] { ps[0].DefaultValue };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // To the object (and its children for a broadcast); inactive objects get nothing.
        internal static void Send(GameObject g, string name, object value, bool hasValue, SendMessageOptions options, bool broadcast)
        {
            var targets = new List<GameObject>();
            CollectActive(g, targets, broadcast);
            bool received = false;
            foreach (GameObject tg in targets)
            {
                foreach (Component c in tg.comps.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    MethodInfo m = mb == null || mb.destroyed ? null : FindMessage(mb.GetType(), name, hasValue, value);
                    if (m == null) continue;
                    received = true;
                    var r = Invoke(mb, m, m.GetParameters().Length == 1 && hasValue ? new[] { value } : null) as IEnumerator;
                    if (r != null) mb.StartCoroutine(r);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static void CollectActive(GameObject g, List<GameObject> l, bool children)
        {
            if (!g.activeInHierarchy) return;
            l.Add(g);
            if (children) foreach (Transform t in g.transform.children) CollectActive(t.go, l, true);
        }

        // ---- Instantiate ----

        // New objects and components (field initialisers run), fields copied, references into the
        // copied hierarchy pointing at the copies; the copy wakes at once where it is active.
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object a = original.CloneAsset();
                a.name = original.name + "(Clone)";
                return a;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var order = new List<Component>();
            SceneData prev = target;
            target = limbo;
            GameObject root;
            try { root = CloneTree(src, map, order); }
            finally { target = prev; }
            Func<object, object> remap = v => CopyValue(v, map, 0);
            foreach (Component c in order) ((Component)map[c]).CopyFrom(c, remap);
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.parentT = parent;
                parent.children.Add(rt);
            }
            else root.sceneField = TargetScene;
            if (setPose || worldStays || parent == null)
            {
                rt.position = setPose ? pos : src.transform.position;
                rt.rotation = setPose ? rot : src.transform.rotation;
            }
            if (root.Live && target == null) Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<Component> order)
        {
            var d = new GameObject(s.name) { tag = s.tag, layer = s.layer };
            d.SetActiveRaw(s.activeSelf);
            if (s.transform is RectTransform) d.transform.ReplaceWith(new RectTransform());
            d.transform.CopyPose(s.transform);
            map[s] = d;
            foreach (Component c in s.comps)
            {
                if (c.destroyed) continue;
                Component n = c is Transform ? d.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (n != d.transform) d.Attach(n);
                map[c] = n;
                order.Add(c);
            }
            foreach (Transform t in s.transform.children)
            {
                Transform dc = CloneTree(t.go, map, order).transform;
                dc.parentT = d.transform;
                d.transform.children.Add(dc);
            }
            return d;
        }

        // Game classes: public or [SerializeField] fields of serializable types; stand-in classes: all fields.
        internal static bool CopiesField(FieldInfo f, bool stubs)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (stubs) return true;
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType);
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || t.IsInterface || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly;
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            object mapped;
            if (v == null || v is Object) return v != null && map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            var a = v as Array;
            if (a != null)
            {
                if (a.Rank != 1) return a.Clone();
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(CopyValue(e, map, depth));
                return l;
            }
            Assembly stubs = typeof(Object).Assembly;
            if (depth < 8 && t.Assembly != typeof(object).Assembly && (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == stubs))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
                for (Type b = t; b != typeof(object); b = b.BaseType)
                {
                    foreach (FieldInfo f in b.GetFields(All))
                        if (CopiesField(f, b.Assembly == stubs)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                }
                return n;
            }
            return v;
        }
    }
}
