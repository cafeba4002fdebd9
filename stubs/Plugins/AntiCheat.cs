// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): ObscuredInt, ObscuredPrefs and the obscured cheating detector.
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // An int kept xor-ed with a random key, beside a check of both that a memory edit breaks.
    public struct ObscuredInt
    {
        static readonly System.Random keys = new System.Random();
        int cryptoKey;
        int hiddenValue;
        int check;

        ObscuredInt(int value)
        {
            lock (keys) cryptoKey = keys.Next(1, int.MaxValue);
            hiddenValue = value ^ cryptoKey;
            check = Check(hiddenValue, cryptoKey);
        }

        static int Check(int hidden, int key) { return unchecked(hidden * 45 + ((key << 13) | (int)((uint)key >> 19))); }

        // The plain value; one whose check fails was edited in memory and is reported to the detector.
        public int GetDecrypted()
        {
            if (check != Check(hiddenValue, cryptoKey)) Detectors.ObscuredCheatingDetector.ReportCheat();
            return hiddenValue ^ cryptoKey;
        }

        // For tests: a copy whose memory was overwritten with this value, as a memory editor does.
        public ObscuredInt TestTamper(int value)
        {
            ObscuredInt copy = this;
            copy.hiddenValue = value ^ cryptoKey;
            return copy;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.GetDecrypted(); }
        public override string ToString() { return GetDecrypted().ToString(); }
    }

    // PlayerPrefs with a keyed check: a hash of key, value and a secret is kept under key + CheckSuffix.
    // Reading a value whose check fails (edited outside the game) raises onAlterationDetected, once: the value is then signed as it is.
    public static class ObscuredPrefs
    {
        public const string CheckSuffix = "#check";
        public static Action onAlterationDetected;

        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); Sign(key, Str(value)); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); Sign(key, Str(value)); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value ?? ""); Sign(key, value ?? ""); }
        public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }

        public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.HasKey(key) ? Verify(key, PlayerPrefs.GetInt(key, defaultValue)) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.HasKey(key) ? Verify(key, PlayerPrefs.GetFloat(key, defaultValue)) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.HasKey(key) ? Verify(key, PlayerPrefs.GetString(key, defaultValue)) : defaultValue; }
        public static bool GetBool(string key, bool defaultValue = false) { return GetInt(key, defaultValue ? 1 : 0) != 0; }
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); PlayerPrefs.DeleteKey(key + CheckSuffix); }
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
        public static void Save() { PlayerPrefs.Save(); }

        static string Str(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }
        static void Sign(string key, string value) { PlayerPrefs.SetString(key + CheckSuffix, Hash(key, value)); }

        static T Verify<T>(string key, T value)
        {
            if (PlayerPrefs.GetString(key + CheckSuffix, "") != Hash(key, Str(value)))
            {
                Debug.LogWarning("ObscuredPrefs: saved value of '" + key + "' was altered");
                Sign(key, Str(value));
                if (onAlterationDetected != null) onAlterationDetected();
            }
            return value;
        }

        // FNV-1a 64 over key, value and secret: stable between runs, unlike string.GetHashCode.
        static string Hash(string key, string value)
        {
            ulong h = 14695981039346656037UL;
            foreach (char c in key + "\n" + value + "\nz0mb1e-s4lt") h = unchecked((h ^ c) * 1099511628211UL);
            return h.ToString("x16");
        }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    // Calls back, once, when an ObscuredInt read while detection runs was changed in memory.
    public static class ObscuredCheatingDetector
    {
        static Action callback;

        public static void StartDetection(Action detectionCallback) { callback = detectionCallback; }
        public static void StopDetection() { callback = null; }

        internal static void ReportCheat()
        {
            Action detected = callback;
            if (detected == null) return;
            callback = null;
            Debug.LogWarning("ObscuredCheatingDetector: obscured value changed in memory");
            detected();
        }
    }
}
