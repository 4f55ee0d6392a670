// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> sStrings = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            return sStrings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            sStrings[key] = value;
        }
    }
}
