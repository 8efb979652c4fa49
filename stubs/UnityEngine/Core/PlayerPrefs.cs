// Stand-in for Unity's PlayerPrefs: a key/value file under Application.persistentDataPath, written by Save() and on quit.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Data
        {
            get
            {
                return data ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
            }
        }

        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Data[key] = value; }
        public static void Save()
        {
            if (data == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
        }
        internal static void Drop() { data = null; }
    }
}
