// Stand-in for the anti-cheat toolkit's ObscuredPrefs: the same typed get and set, kept through
// PlayerPrefs, without the encryption.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Values sit under their plain keys here, so PlayerPrefs reads them directly, which the
        /// toolkit's stored entries do not allow.
        /// </summary>
        public static int GetInt(string key) { return PlayerPrefs.GetInt(key, 0); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static bool GetBool(string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static float GetFloat(string key) { return PlayerPrefs.GetFloat(key, 0); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static long GetLong(string key) { return long.Parse(PlayerPrefs.GetString(key, "0"), CultureInfo.InvariantCulture); }
        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
    }
}
