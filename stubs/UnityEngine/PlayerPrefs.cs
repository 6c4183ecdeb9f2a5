// Stand-in for Unity's UnityEngine: PlayerPrefs kept in a plain text file, one "key<TAB>value" line per
// key, the value led by its type (s: string); tabs, line breaks and backslashes are escaped.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path = "playerprefs.txt";
        static Dictionary<string, string> values;

        // Setting it drops the cache; the next call reads the new file.
        public static string FilePath { get => path; set { path = value; values = null; } }
        public static void Reload() => values = null;

        static Dictionary<string, string> V
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                        foreach (var kv in File.ReadAllLines(path).Select(l => l.Split('\t')))
                            values[Unescape(kv[0])] = Unescape(kv[1]);
                }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
                b.Append(s[i] != '\\' ? s[i] : s[++i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
            return b.ToString();
        }

        static void Put(string key, string value) { V[key] = value; Save(); }
        static string Get(string key, char type) => V.TryGetValue(key, out var v) && v[0] == type ? v.Substring(1) : null;

        public static void SetString(string key, string value) => Put(key, "s" + value);
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => V.ContainsKey(key);

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, V.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
    }
}
