// Stand-in's own host (not Unity's): registers scenes and resources, runs frames, sets input and device values.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// Holds the global lists the rest of the engine reads, and drives play frame by frame.
        /// Step turns keys pressed or released since the last frame into this frame's down and up
        /// sets and starts behaviours not yet started. It then runs engine updates, Update,
        /// coroutines, due invokes, LateUpdate, physics, end-of-frame coroutines, due destroys,
        /// queued scene loads and a requested quit, and last drops destroyed entries from the
        /// lists. Scene and prefab builders run with target set so nothing wakes inside them; after
        /// a scene builder returns, every live component not yet active is activated. Prefabs are
        /// built on their first Resources lookup, and text files under the app's Resources folder
        /// are read once.
        /// </summary>
        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float due, repeat; }
        class Res { public string path; public Object asset; public Func<GameObject> build; }
        class Load { public int index; public bool additive; public AsyncOperation op; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> assets = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<Res> resources = new List<Res>();
        static readonly List<Load> loads = new List<Load>();
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        internal static SceneData activeScene, ddolScene, prefabScene, limbo, target;
        internal static bool quitRequested;
        static string prefsFile;

        // Settings the host (example program or test) may change; Reset puts them back.
        public static float FrameTime;
        public static bool Quit, EchoLog, GraphicsMultiThreaded;
        public static NetworkReachability Reachability;
        public static int ScreenWidth, ScreenHeight, SystemMemorySize, ProcessorCount, GraphicsMemorySize;
        public static float Dpi;
        public static readonly List<string> LogLines = new List<string>();

        static Host() { Init(); }

        public static string PrefsFile
        {
            get => prefsFile;
            set { prefsFile = value; PlayerPrefs.LoadFile(value); }
        }

        static void Init()
        {
            objects.Clear(); components.Clear(); assets.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear();
            scenes.Clear(); resources.Clear(); loads.Clear(); texts.Clear();
            axes.Clear(); held.Clear(); down.Clear(); up.Clear(); pendingDown.Clear(); pendingUp.Clear();
            activeScene = new SceneData("", -1, SceneKind.Scene);
            ddolScene = new SceneData("DontDestroyOnLoad", -1, SceneKind.Scene);
            prefabScene = new SceneData("(prefabs)", -1, SceneKind.Prefab);
            limbo = new SceneData("(copying)", -1, SceneKind.Limbo);
            target = null;
            quitRequested = Quit = false;
            EchoLog = GraphicsMultiThreaded = true;
            FrameTime = 1f / 30f;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ScreenWidth = 1920; ScreenHeight = 1080; Dpi = 400;
            SystemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
            ProcessorCount = Environment.ProcessorCount;
            GraphicsMemorySize = 1024;
            LogLines.Clear();
            prefsFile = null;
            PlayerPrefs.LoadFile(null);
            Time.Reset();
            Random.InitState(0);
            QualitySettings.Reset();
        }

        // Wipes every object (they read as destroyed), scene, resource, setting and pref; tests register theirs again.
        public static void Reset()
        {
            foreach (Object o in Resources.FindObjectsOfTypeAll<Object>()) o.destroyed = true;
            Init();
            Physics.Reset();
        }

        // Index = registration order; registering a known name again replaces its builder.
        public static void RegisterScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.Key == name);
            var entry = new KeyValuePair<string, Action>(name, build);
            if (i >= 0) scenes[i] = entry; else scenes.Add(entry);
        }

        // Built once, when Resources first reaches it; it never wakes and Find* does not see it.
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) => resources.Add(new Res { path = resourcesPath, build = build });
        public static void RegisterAsset(string resourcesPath, Object asset) => resources.Add(new Res { path = resourcesPath, asset = asset });

        // Loads scene 0 at once.
        public static void Start()
        {
            if (scenes.Count == 0) throw new InvalidOperationException("Host.Start: no scene registered.");
            LoadNow(0, false);
        }

        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) pendingDown.Add(key);
            if (!pressed && held.Remove(key)) pendingUp.Add(key);
        }

        // Plays frames for that long (unscaled time), or until the game quits.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames && !Quit; i++) Step();
        }

        // One frame: Start, engine components, Update, coroutines and Invoke, LateUpdate, physics,
        // end-of-frame coroutines, due destroys, scene loads, quit.
        public static void Step()
        {
            Time.Advance(FrameTime);
            down.Clear(); down.UnionWith(pendingDown); pendingDown.Clear();
            up.Clear(); up.UnionWith(pendingUp); pendingUp.Clear();
            foreach (Component c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.started && mb.enabledLive && !mb.destroyed) mb.RunStart();
            }
            foreach (Component c in components.ToArray())
            {
                if (c.EngineActive) Guard(c.EngineUpdate);
            }
            CallAll("Update");
            RunCoroutines(false);
            foreach (PendingInvoke i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                if (!i.owner.Call(i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
            CallAll("LateUpdate");
            // Physics steps once here, after LateUpdate, whereas Unity runs FixedUpdate and its
            // physics step before Update, zero or more times per frame at a fixed timestep.
            Physics.Step();
            RunCoroutines(true);
            var due = pendingDestroys.FindAll(d => d.Value <= Time.time);
            pendingDestroys.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due) DestroyNow(d.Key);
            var todo = loads.ToArray();
            loads.Clear();
            foreach (Load l in todo)
            {
                LoadNow(l.index, l.additive);
                if (l.op != null) { l.op.isDone = true; l.op.progress = 1f; }
            }
            if (quitRequested)
            {
                quitRequested = false;
                CallAll("OnApplicationQuit");
                PlayerPrefs.Save();
                Quit = true;
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        static void CallAll(string message)
        {
            bool quit = message == "OnApplicationQuit";
            foreach (Component c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.enabledLive && !mb.destroyed && (mb.started || quit)) mb.Call(message);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || (c.wait is WaitForEndOfFrame) != endOfFrame || (!endOfFrame && c.lastFrame == Time.frameCount) || !c.Ready) continue;
                Resume(c);
            }
        }

        // A coroutine waiting on one that just ended goes on in the same frame.
        static void Resume(Coroutine c)
        {
            c.Step();
            if (!c.done) return;
            coroutines.Remove(c);
            foreach (Coroutine w in coroutines.ToArray()) if (w.wait == c && !w.done) Resume(w);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Log(string line)
        {
            LogLines.Add(line);
            if (EchoLog) Console.WriteLine(line);
        }

        // ---- scenes ----

        internal static SceneData TargetScene => target ?? activeScene;
        internal static string LoadedSceneName => activeScene.name;
        internal static int LoadedSceneIndex => activeScene.index;

        internal static void RequestLoad(int index, string name, bool additive, AsyncOperation op)
        {
            if (name != null) index = scenes.FindIndex(s => s.Key == name);
            if (index < 0 || index >= scenes.Count)
                Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
            else loads.Add(new Load { index = index, additive = additive, op = op });
        }

        // A scene wakes once its builder has returned: Awake/OnEnable in creation order.
        static void LoadNow(int index, bool additive)
        {
            var sc = new SceneData(scenes[index].Key, index, SceneKind.Scene);
            if (!additive)
            {
                foreach (GameObject g in objects.ToArray())
                {
                    if (!g.destroyed && g.transform.parentT == null && g.InLoadedScene && g.sceneField != ddolScene) DestroyNow(g);
                }
                activeScene = sc;
                Time.timeSinceLevelLoad = 0;
            }
            SceneData prev = target;
            target = sc;
            sc.building = true;
            try { scenes[index].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { target = prev; sc.building = false; }
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && !c.hierLive && c.go.Live) ActivateComponent(c);
            }
        }

        // ---- resources ----

        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

        static Object Asset(Res r)
        {
            if (r.asset != null || r.build == null) return r.asset;
            SceneData prev = target;
            target = prefabScene;
            GameObject g;
            try { g = r.build(); }
            finally { target = prev; }
            if (g != null)
            {
                g.transform.SetParent(null, true);
                g.sceneField = prefabScene;
                g.name = r.path.Substring(r.path.LastIndexOf('/') + 1);
            }
            return r.asset = g;
        }

        static Object As(Object o, Type type)
        {
            if (o == null || type.IsInstanceOfType(o)) return o;
            var g = o as GameObject;
            return g != null && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        internal static Object ResourceLoad(string path, Type type)
        {
            path = Norm(path);
            foreach (Res r in resources.ToArray())
            {
                if (!string.Equals(Norm(r.path), path, StringComparison.OrdinalIgnoreCase)) continue;
                Object o = As(Asset(r), type);
                if (o != null) return o;
            }
            TextAsset t;
            return type.IsAssignableFrom(typeof(TextAsset)) && TextFiles().TryGetValue(path, out t) ? t : null;
        }

        internal static Object[] ResourceLoadAll(string folder, Type type)
        {
            string prefix = Norm(folder).Length == 0 ? "" : Norm(folder) + "/";
            var l = new List<Object>();
            foreach (Res r in resources.ToArray())
            {
                Object o = Norm(r.path).StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? As(Asset(r), type) : null;
                if (o != null) l.Add(o);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var kv in TextFiles()) if (kv.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) l.Add(kv.Value);
            }
            return l.ToArray();
        }

        internal static Object[] FindAll(Type type)
        {
            var l = new List<Object>();
            foreach (GameObject g in objects) if (!g.destroyed && type.IsInstanceOfType(g)) l.Add(g);
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
            foreach (Object o in assets) if (!o.destroyed && type.IsInstanceOfType(o)) l.Add(o);
            return l.ToArray();
        }

        // Files under <app>/Resources, by path without extension, read once.
        static Dictionary<string, TextAsset> TextFiles()
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (texts.Count > 0 || !Directory.Exists(root)) return texts;
            foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                string key = Path.GetExtension(rel).Length > 0 ? rel.Substring(0, rel.Length - Path.GetExtension(rel).Length) : rel;
                texts[key] = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
            }
            return texts;
        }
    }
}
