// Stand-in for Unity's UnityEngine.PlayerPrefs and Caching (engine stand-in; not the real engine), written for this project's callers.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Key/value settings kept in playerprefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string s_LoadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath ?? "", "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null || s_LoadedFrom != FilePath)
                {
                    s_LoadedFrom = FilePath;
                    s_Values = File.Exists(s_LoadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_LoadedFrom)) ?? new Dictionary<string, JsonElement>()
                        : new Dictionary<string, JsonElement>();
                }
                return s_Values;
            }
        }

        static void Put(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        /// <summary>The int under key, 0 when missing.</summary>
        public static int GetInt(string key) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : 0;

        /// <summary>The string under key, "" when missing.</summary>
        public static string GetString(string key) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";

        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetString(string key, string value) => Put(key, value ?? "");

        public static void DeleteAll() { Values.Clear(); Save(); }

        /// <summary>Forgets the loaded values; the file is read again on next use.</summary>
        internal static void Clear() => s_Values = null;

        /// <summary>Writes the file (every setter does).</summary>
        static void Save()
        {
            string dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Downloaded-bundle cache (nothing is cached off the real engine).</summary>
    public static class Caching
    {
        /// <summary>Nothing to clean; returns true like an empty cache.</summary>
        public static bool CleanCache() => true;
    }
}
