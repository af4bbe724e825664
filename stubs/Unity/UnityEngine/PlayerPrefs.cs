// Stand-in for UnityEngine.PlayerPrefs: the player's small settings, kept in PlayerPrefs.json under
// Application.persistentDataPath; read on first use, written on Save and when the application quits.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Every public call loads the JSON store on first use and holds one lock, so calls from any
    /// thread are serialized, whereas Unity allows PlayerPrefs only on the main thread.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;
        private static readonly object s_Lock = new object();
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                if (s_Store != null) return s_Store;
                s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                Application.quitting += Save;
                return s_Store;
            }
        }

        public static void SetInt(string key, int value) { lock (s_Lock) { Data.Strings.Remove(key); Data.Ints[key] = value; } }
        public static void SetString(string key, string value) { lock (s_Lock) { Data.Ints.Remove(key); Data.Strings[key] = value; } }
        public static int GetInt(string key, int defaultValue = 0) { lock (s_Lock) return Data.Ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (s_Lock) return Data.Strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void DeleteKey(string key) { lock (s_Lock) { Data.Ints.Remove(key); Data.Strings.Remove(key); } }

        public static void Save()
        {
            lock (s_Lock) File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
