// Stand-in for UnityEngine.PlayerPrefs: typed key/value prefs kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's PlayerPrefs also offers HasKey, DeleteKey and DeleteAll, which this stub lacks, so a
    /// stored key can be overwritten by another Set call but never deleted.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        public const string FileName = "PlayerPrefs.json";

        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };

        static Store store;
        static string loadedFrom;

        /// <summary>The prefs of the current save folder, loaded on first use and again when HOTFIX_DATA_DIR names another folder.</summary>
        static Store Current
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (store == null || loadedFrom != path)
                {
                    store = Load(path);
                    loadedFrom = path;
                }
                return store;
            }
        }

        static Store Load(string path)
        {
            if (!File.Exists(path))
                return new Store();
            try
            {
                var s = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), jsonOptions) ?? new Store();
                s.Ints ??= new Dictionary<string, int>();
                s.Floats ??= new Dictionary<string, float>();
                s.Strings ??= new Dictionary<string, string>();
                return s;
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                return new Store();
            }
        }

        public static void Save()
        {
            var s = Current;
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(s, jsonOptions));
        }

        static void Remove(Store s, string key)
        {
            s.Ints.Remove(key);
            s.Floats.Remove(key);
            s.Strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            var s = Current;
            Remove(s, key);
            s.Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            var s = Current;
            Remove(s, key);
            s.Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            var s = Current;
            Remove(s, key);
            s.Strings[key] = value ?? string.Empty;
            Save();
        }

        public static int GetInt(string key, int defaultValue) => Current.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static float GetFloat(string key, float defaultValue) => Current.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static string GetString(string key, string defaultValue) => Current.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, string.Empty);
    }
}
