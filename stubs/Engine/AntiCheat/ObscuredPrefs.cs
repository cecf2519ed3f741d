// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs (plug-in stand-in; plain pass-through to PlayerPrefs, no encryption).
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Saved settings, kept in the engine stand-in's PlayerPrefs under the same keys.
    /// </summary>
    public static class ObscuredPrefs
    {
        /// <summary>The string under key ("" when missing).</summary>
        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        /// <summary>Stores a string under key.</summary>
        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        /// <summary>The int under key (0 when missing).</summary>
        public static int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key);
        }

        /// <summary>Stores an int under key.</summary>
        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        /// <summary>Removes every key.</summary>
        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }
    }
}
