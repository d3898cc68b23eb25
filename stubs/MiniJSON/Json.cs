// Stand-in for the MiniJSON library (MiniJSON.Json): parsing and writing handed to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
                return Convert(JToken.ReadFrom(reader));
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in (JObject)t) d[p.Key] = Convert(p.Value);
                    return d;
                case JTokenType.Array:
                    var l = new List<object>();
                    foreach (var e in (JArray)t) l.Add(Convert(e));
                    return l;
                case JTokenType.Integer:
                    var v = ((JValue)t).Value;
                    // Integers that fit in an int come back as int, and larger ones as long.
                    // MiniJSON gives long for every integer.
                    if (v is long n) return n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : n;
                    return float.Parse(t.ToString(Formatting.None), CultureInfo.InvariantCulture);
                // Fractional numbers come back as float, where MiniJSON gives double.
                case JTokenType.Float: return (float)(double)((JValue)t).Value;
                case JTokenType.Boolean: return (bool)((JValue)t).Value;
                case JTokenType.String: return (string)((JValue)t).Value;
                case JTokenType.Null: case JTokenType.Undefined: return null;
                default: return t.ToString();
            }
        }

        public static string Serialize(object obj)
        {
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Culture = CultureInfo.InvariantCulture }) Write(w, obj);
            return sw.ToString();
        }

        static void Write(JsonWriter w, object o)
        {
            switch (o)
            {
                case null: w.WriteNull(); break;
                case string s: w.WriteValue(s); break;
                case bool b: w.WriteValue(b); break;
                case char c: w.WriteValue(c.ToString()); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry e in dict) { w.WritePropertyName(e.Key.ToString()); Write(w, e.Value); }
                    w.WriteEndObject(); break;
                case IList list:
                    w.WriteStartArray();
                    foreach (var e in list) Write(w, e);
                    w.WriteEndArray(); break;
                case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double db: w.WriteRawValue(db.ToString("R", CultureInfo.InvariantCulture)); break;
                case decimal m: w.WriteValue(m); break;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    w.WriteRawValue(System.Convert.ToString(o, CultureInfo.InvariantCulture)); break;
                default: w.WriteValue(o.ToString()); break;
            }
        }
    }
}
