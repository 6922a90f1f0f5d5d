// Stand-in for UnityEngine.PlayerPrefs: an in-memory store for the process.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this static dictionary for the life of the process; Unity writes
        /// PlayerPrefs to the platform's preference storage, where they outlast a restart.
        /// </summary>
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return store.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { store[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            return store.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { store[key] = value ?? ""; }

        public static void DeleteAll() { store.Clear(); }
    }
}
