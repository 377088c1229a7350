// Unity engine stand-in: PlayerPrefs kept in a text file (one "type<TAB>key<TAB>value" line each), written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string filePath = "playerprefs.txt";
        private static Dictionary<string, object> values;

        /// The file the preferences live in; setting it loads that file.
        public static string FilePath {
            get { return filePath; }
            set { filePath = value; values = null; }
        }

        private static Dictionary<string, object> Values {
            get {
                if (values == null) Load();
                return values;
            }
        }

        private static void Load() {
            values = new Dictionary<string, object>();
            if (filePath == null || !File.Exists(filePath)) return;
            foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8)) {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]);
                string v = Unescape(parts[2]);
                switch (parts[0]) {
                    case "i": values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "f": values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    default: values[key] = v; break;
                }
            }
        }

        public static void Save() {
            if (filePath == null || values == null) return;
            var sb = new StringBuilder();
            foreach (var pair in values) {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string v = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        private static string Escape(string s) {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s) {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] == '\\' && i + 1 < s.Length) {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                } else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        private static void Set(string key, object value) {
            Values[key] = value;
            // Unity keeps changes in memory until Save is called or the player quits; here every
            // set rewrites the whole file at once.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static void SetFloat(string key, float value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key, int defaultValue) {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue) {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue) {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll() {
            Values.Clear();
            Save();
        }
    }
}
