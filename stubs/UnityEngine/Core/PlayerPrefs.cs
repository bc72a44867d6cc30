// Stand-in for UnityEngine's PlayerPrefs (not Unity): typed key/value pairs kept in DATA/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Entry
        {
            public char t;      // 'i', 'f' or 's'
            public string v;
        }

        static Dictionary<string, Entry> prefs;

        static string FilePath { get { return Path.Combine(StandIn.Settings.DataRoot, "playerprefs.json"); } }

        static Dictionary<string, Entry> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, Entry>();
                    if (File.Exists(FilePath))
                        prefs = JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(FilePath)) ?? prefs;
                }
                return prefs;
            }
        }

        // tests: forget what is in memory (the file is read again)
        internal static void StandInReset() { prefs = null; }

        static string Inv(float f) { return f.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }

        public static void SetInt(string key, int value) { Prefs[key] = new Entry { t = 'i', v = value.ToString(System.Globalization.CultureInfo.InvariantCulture) }; }

        public static void SetFloat(string key, float value) { Prefs[key] = new Entry { t = 'f', v = Inv(value) }; }

        public static void SetString(string key, string value) { Prefs[key] = new Entry { t = 's', v = value }; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.TryGetValue(key, out Entry e) && e.t == 'i' ? int.Parse(e.v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            return Prefs.TryGetValue(key, out Entry e) && e.t == 'f' ? float.Parse(e.v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.TryGetValue(key, out Entry e) && e.t == 's' ? e.v : defaultValue;
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void DeleteKey(string key) { Prefs.Remove(key); }

        public static void DeleteAll() { Prefs.Clear(); }

        public static void Save()
        {
            if (prefs == null)
                return;
            Directory.CreateDirectory(StandIn.Settings.DataRoot);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented));
        }
    }
}
