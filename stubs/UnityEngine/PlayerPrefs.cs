// Stand-in for the Unity engine (UnityEngine): PlayerPrefs in memory, saved as JSON to a file when the host sets one.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        // Stand-in only: where Save() writes and where the prefs are read from when set (null: memory only).
        public static string filePath
        {
            get => path;
            set
            {
                path = value;
                values = new Dictionary<string, string>();
                if (path != null && File.Exists(path))
                    values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? values;
            }
        }
        internal static void ResetMemory() { path = null; values = new Dictionary<string, string>(); }

        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void Save()
        {
            if (path == null) return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
