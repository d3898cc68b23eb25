// Stand-in for Unity's PlayerPrefs: ints kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// This stub keeps only int values; Unity's PlayerPrefs also stores floats and strings and has
    /// HasKey and DeleteKey.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_Values;
        static string s_File;

        static Dictionary<string, int> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values != null && file == s_File) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, int>();
                if (File.Exists(file))
                {
                    try
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                            s_Values[p.Name] = p.Value.Value<int>();
                    }
                    catch (System.Exception ex) { Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + ex.Message); }
                }
                return s_Values;
            }
        }

        internal static void Forget() { s_Values = null; s_File = null; }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var o = new JObject();
            foreach (var kv in Values)
                o[kv.Key] = kv.Value;
            File.WriteAllText(s_File, o.ToString(Formatting.Indented));
        }
    }
}
