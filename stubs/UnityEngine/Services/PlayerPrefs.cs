// Stand-in for Unity's PlayerPrefs (Unity's engine is not available here): a real key/value store saved as JSON under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Unity's PlayerPrefs: ints, floats and strings kept in memory, loaded lazily from
    /// Application.persistentDataPath/PlayerPrefs.json on first use and written there by Save (and on Application.Quit).
    /// A getter of a key stored as another type returns the default, as in Unity.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;

        /// <summary>The file Save writes to.</summary>
        public static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key ?? ""); }
        public static void DeleteKey(string key) { lock (gate) Values.Remove(key ?? ""); }
        public static void DeleteAll() { lock (gate) Values.Clear(); }

        /// <summary>Writes all preferences to the file.</summary>
        public static void Save()
        {
            lock (gate)
            {
                var file = new JObject { ["ints"] = new JObject(), ["floats"] = new JObject(), ["strings"] = new JObject() };
                foreach (KeyValuePair<string, object> pair in Values)
                    ((JObject)file[pair.Value is int ? "ints" : pair.Value is float ? "floats" : "strings"])[pair.Key] = JToken.FromObject(pair.Value);
                string path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.ToString(Formatting.Indented));
            }
        }

        // ---- stand-in-only ----
        /// <summary>Drops the preferences in memory; the next use re-reads the file under the current persistentDataPath.</summary>
        public static void Reload() { lock (gate) values = null; }

        internal static void SaveIfLoaded() { if (values != null) Save(); }

        private static Dictionary<string, object> Values => values ??= Load();

        private static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return loaded;
            try
            {
                JObject file = JObject.Parse(File.ReadAllText(path));
                foreach (var pair in (file["ints"] as JObject) ?? new JObject()) loaded[pair.Key] = pair.Value.Value<int>();
                foreach (var pair in (file["floats"] as JObject) ?? new JObject()) loaded[pair.Key] = pair.Value.Value<float>();
                foreach (var pair in (file["strings"] as JObject) ?? new JObject()) loaded[pair.Key] = pair.Value.Value<string>() ?? "";
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is FormatException || e is InvalidCastException)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
            return loaded;
        }

        private static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate) Values[key] = value;
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return key != null && Values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
        }
    }
}
