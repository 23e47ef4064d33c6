// Stand-in for what the MobileEventTracker analytics library left behind: its configuration type and
// CachedPlayerPrefs, whose typed values are kept in PlayerPrefs.
using System.Globalization;
using UnityEngine;

namespace MobileEventTracker
{
    public class Configuration { }

    public static class CachedPlayerPrefs
    {
        public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
    }
}
