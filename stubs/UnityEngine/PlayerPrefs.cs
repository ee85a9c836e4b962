// Plain stand-in for the Unity engine: PlayerPrefs, kept in memory and saved to a JSON file when the host names one.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteKey(string key) { values.Remove(key); }

        public static void Save()
        {
            if (file != null) File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        // Host: reads the prefs from this file (if it exists) and remembers it for Save.
        public static void Load(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value
                    : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
        }

        internal static void Clear() { values.Clear(); file = null; }
    }
}
