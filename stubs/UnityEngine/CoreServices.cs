// Stand-in for Unity's static services (Unity engine): Application, Time, Debug, Input, Screen, SystemInfo, QualitySettings, PlayerPrefs, Resources, TextAsset, WWW, AsyncOperation.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Application
    {
        public static void Quit() => Host.quitRequested = true;
        /// <summary>
        /// This stub only logs the URL. Unity opens it with the system's default handler, such as a
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
        public static NetworkReachability internetReachability => Host.Reachability;
        public static int loadedLevel => Host.LoadedSceneIndex;
        public static string loadedLevelName => Host.LoadedSceneName;

        // Loads at the end of the frame.
        public static void LoadLevel(int index) => Host.RequestLoad(index, null, false, null);
        public static void LoadLevel(string name) => Host.RequestLoad(-1, name, false, null);
        public static AsyncOperation LoadLevelAdditiveAsync(int index) => LoadAsync(index, null);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => LoadAsync(-1, name);

        static AsyncOperation LoadAsync(int index, string name)
        {
            AsyncOperation op = new AsyncOperation();
            Host.RequestLoad(index, name, true, op);
            return op;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            deltaTime = frame * timeScale;
            time += deltaTime;
            // This stub adds up the frame lengths the host passes in, so this is simulated time.
            // In Unity it follows the real clock since startup.
            realtimeSinceStartup += frame;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = timeSinceLevelLoad = 0;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log(Str(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Host.Log("[Warning] " + Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Host.Log("[Error] " + Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Host.Log("[Error] " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        static string Str(object m) { return m == null ? "Null" : m.ToString(); }
    }

    // Keys and axes the host sets; a key is "down" in the frame after it was pressed.
    public static class Input
    {
        public static float GetAxis(string axisName) { float v; return Host.axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetKey(KeyCode key) => Host.held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Host.down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Host.up.Contains(key);
    }

    public static class Screen
    {
        public static int width => Host.ScreenWidth;
        public static int height => Host.ScreenHeight;
        public static float dpi => Host.Dpi;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize => Host.SystemMemorySize;
        public static int processorCount => Host.ProcessorCount;
        public static int graphicsMemorySize => Host.GraphicsMemorySize;
        public static bool graphicsMultiThreaded => Host.GraphicsMultiThreaded;
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int antiAliasing { get; set; }

        internal static void Reset()
        {
            masterTextureLimit = 0;
            anisotropicFiltering = AnisotropicFiltering.Enable;
            antiAliasing = 0;
        }
    }

    // In memory; read from and written to Host.PrefsFile when the host names one.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

        public static void Save()
        {
            if (string.IsNullOrEmpty(Host.PrefsFile)) return;
            Dictionary<string, string[]> d = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> kv in values)
            {
                string t = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                d[kv.Key] = new[] { t, Convert.ToString(kv.Value, CultureInfo.InvariantCulture) };
            }
            System.IO.File.WriteAllText(Host.PrefsFile, System.Text.Json.JsonSerializer.Serialize(d));
        }

        internal static void LoadFile(string path)
        {
            values.Clear();
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) return;
            Dictionary<string, string[]> d = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(path));
            foreach (KeyValuePair<string, string[]> kv in d)
            {
                string t = kv.Value[0], v = kv.Value[1];
                values[kv.Key] = t == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : t == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
            }
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.ResourceLoad(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => Host.ResourceLoad(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object { return (T)Host.ResourceLoad(path, typeof(T)); }
        public static Object[] LoadAll(string path) => Host.ResourceLoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance) => Host.ResourceLoadAll(path, systemTypeInstance);
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(Host.ResourceLoadAll(path, typeof(T)), o => (T)o); }

        // Every live object, loaded prefab and asset, active or not.
        public static Object[] FindObjectsOfTypeAll(Type type) => Host.FindAll(type);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Array.ConvertAll(Host.FindAll(typeof(T)), o => (T)o); }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) => data = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    // This machine has no network: every request ends at once with an error and no content.
    public class WWW : IDisposable
    {
        public WWW(string url) => this.url = url;
        public string url { get; private set; }
        public bool isDone => true;
        public string error => "Cannot resolve destination host";
        public string text => "";
        public byte[] bytes => new byte[0];
        public void Dispose() { }
    }
}
