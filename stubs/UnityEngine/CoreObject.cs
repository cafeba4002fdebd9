// Stand-in for UnityEngine.Object, GameObject, Component and Behaviour (Unity engine): destroyed objects compare equal to null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id;
        string objName = "";
        internal bool destroyed;

        public Object()
        {
            id = ++nextId;
            if (!(this is GameObject) && !(this is Component)) Host.assets.Add(this);
        }

        public string name
        {
            get { Component c = this as Component; return c != null ? (c.go != null ? c.go.name : "") : objName; }
            set { Component c = this as Component; if (c != null) { if (c.go != null) c.go.name = value; } else objName = value; }
        }

        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Assets (materials, clips ...) are copied shallowly; override to copy mutable contents.
        protected internal virtual Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.id = ++nextId;
            Host.assets.Add(o);
            return o;
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ? this == (Object)o : o == null && IsNull(this);
        public override int GetHashCode() => id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Host.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        /// <summary>
        /// Both overloads go straight to Host.DestroyNow with no asset check, so the
        /// allowDestroyingAssets flag is ignored in this stub. Unity refuses to destroy an asset
        /// unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Host.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).go : target as GameObject;
            if (IsNull(go)) return;
            if (go.transform.parentT != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.sceneField != null && go.sceneField.kind == SceneKind.Scene) go.sceneField = Host.ddolScene;
        }

        public static Object Instantiate(Object original, Transform parent = null, bool instantiateInWorldSpace = false) => Host.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent = null) => Host.Clone(original, parent, true, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        // Active objects of the loaded scenes (disabled components on active objects count); typed array.
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject g in Host.objects) if (type.IsInstanceOfType(g) && g.InLoadedScene && g.activeInHierarchy) found.Add(g);
            foreach (Component c in Host.components) if (!c.destroyed && type.IsInstanceOfType(c) && c.go.InLoadedScene && c.go.activeInHierarchy) found.Add(c);
            Array a = Array.CreateInstance(type, found.Count);
            Array.Copy(found.ToArray(), a, found.Count);
            return (Object[])a;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    internal enum SceneKind { Scene, Prefab, Limbo }

    internal class SceneData
    {
        public string name;
        public int index;
        public bool building;
        public SceneKind kind;
        public SceneData(string name, int index, SceneKind kind) { this.name = name; this.index = index; this.kind = kind; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal SceneData sceneField;
        bool active = true;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneField = Host.TargetScene;
            Host.objects.Add(this);
            Attach(new Transform());
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>
        /// This stub stores any int. Unity accepts only layers 0 to 31 and reports an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }
        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

        /// <summary>
        /// Any string is accepted as a tag here, and null or empty becomes Untagged. Unity throws
        /// when the tag is not defined in its tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }

        /// <summary>
        /// This stub only compares strings. Unity also reports an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string t) => tagName == t;

        internal SceneData Scene => transform.root.go.sceneField;

        internal bool InLoadedScene => !destroyed && Scene?.kind == SceneKind.Scene;
        internal bool CanWake => InLoadedScene && !Scene.building;
        internal bool Live => CanWake && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = Live;
            active = value;
            Host.LiveChanged(this, was);
        }

        internal void SetActiveRaw(bool value) => active = value;

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            Host.components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (need == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                    else if (need != null && GetComponent(need) == null) AddComponent(need);
                }
            }
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Live && Host.target == null) Host.ActivateComponent(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (!c.destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>() => comps.FindAll(c => !c.destroyed && c is T).ConvertAll(c => (T)(object)c).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(l, includeInactive);
            return l.ToArray();
        }

        void Collect<T>(List<T> l, bool includeInactive)
        {
            foreach (Component c in comps) if (!c.destroyed && c is T) l.Add((T)(object)c);
            foreach (Transform ch in transform.children) if (includeInactive || ch.go.active) ch.go.Collect(l, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                if (!t.go.activeInHierarchy) continue;
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) => Host.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, false);
        public void SendMessage(string methodName, object value) => Host.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, false);
        public void SendMessage(string methodName, SendMessageOptions options) => Host.Send(this, methodName, null, false, options, false);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Host.Send(this, methodName, value, true, options, false);
        public void BroadcastMessage(string methodName) => Host.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, true);
        public void BroadcastMessage(string methodName, object parameter) => Host.Send(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, true);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Host.Send(this, methodName, null, false, options, true);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Host.Send(this, methodName, parameter, true, options, true);

        // Active objects of the loaded scenes; "a/b" matches b under a (a leading '/' means a root).
        public static GameObject Find(string name) => Host.objects.Find(g => g.InLoadedScene && g.activeInHierarchy && g.MatchesPath(name));

        bool MatchesPath(string path)
        {
            string[] parts = path.Split('/');
            Transform t = transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (parts[i].Length == 0 && i == 0) return t == null;
                if (t == null || t.go.name != parts[i]) return false;
                t = t.parentT;
            }
            return true;
        }

        public static GameObject FindGameObjectWithTag(string tag) => Host.objects.Find(g => g.InLoadedScene && g.activeInHierarchy && g.tagName == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.FindAll(g => g.InLoadedScene && g.activeInHierarchy && g.tagName == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;    // its first activation has been handled (Awake for scripts)
        internal bool hierLive;  // its object is active in a woken scene and the engine has told it so

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);

        // Engine hooks for the stand-in's own components (physics, rendering, audio, navigation).
        protected internal bool IsLiveInHierarchy => hierLive && !destroyed;
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
        internal virtual void EngineUpdate() { }

        // The 'enabled' setter of Collider and Renderer: a live component goes on or off at once.
        internal void SetEngineEnabled(ref bool field, bool value)
        {
            if (field == value) return;
            field = value;
            if (!IsLiveInHierarchy) return;
            if (value) OnEngineEnable(); else OnEngineDisable();
        }

        // Components with their own 'enabled' (Collider, Renderer ...) override this.
        internal virtual bool EngineEnabled => true;

        internal virtual bool EngineActive => hierLive && !destroyed && EngineEnabled;

        internal virtual void Activated(bool first) { if (EngineEnabled) OnEngineEnable(); }
        internal virtual void Deactivated() { if (EngineEnabled) OnEngineDisable(); }

        // Instantiate: copies the serialized fields (game classes) or all fields (stand-in classes).
        internal virtual void CopyFrom(Component source, Func<object, object> remap)
        {
            Assembly stubs = typeof(Component).Assembly;
            for (Type t = GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Host.CopiesField(f, t.Assembly == stubs)) f.SetValue(this, remap(f.GetValue(source)));
                }
            }
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => go.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => go.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool enabledLive; // OnEnable has run and OnDisable has not

        public virtual bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!IsLiveInHierarchy) return;
                if (value && !enabledLive) LiveOn();
                else if (!value && enabledLive) LiveOff();
            }
        }

        public bool isActiveAndEnabled => IsLiveInHierarchy && isEnabled;
        internal override bool EngineEnabled => isEnabled;
        internal override bool EngineActive => enabledLive && !destroyed;

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            isEnabled = ((Behaviour)source).isEnabled;
            base.CopyFrom(source, remap);
        }

        internal override void Activated(bool first)
        {
            if (isEnabled && !enabledLive) LiveOn();
        }

        internal override void Deactivated()
        {
            if (enabledLive) LiveOff();
        }

        internal virtual void LiveOn()
        {
            enabledLive = true;
            OnEngineEnable();
        }

        internal virtual void LiveOff()
        {
            enabledLive = false;
            OnEngineDisable();
        }
    }
}
