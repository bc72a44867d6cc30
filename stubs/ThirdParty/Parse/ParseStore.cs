// Stand-in for the Parse server (not Parse): objects kept in a folder, one JSON file per class.
// Folder: the PARSE_STORE environment variable, else DATA/parse (DATA = StandIn.Settings.DataRoot). Each
// CLASS.json holds an array of objects: {"objectId", "createdAt", "updatedAt", fields...}; dates are
// {"__type":"Date","iso":"..."} (plain ISO strings are read too), pointers {"__type":"Pointer","className",
// "objectId"}. A missing folder means no server: every call fails with ParseException(ConnectionFailed).
// A missing class file is an empty class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
    internal static class ParseStore
    {
        static readonly object Gate = new object();
        const string IsoFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
        const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        internal static string Folder
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PARSE_STORE");
                return string.IsNullOrEmpty(env) ? Path.Combine(StandIn.Settings.DataRoot, "parse") : env;
            }
        }

        // ---- queries ----

        internal static List<JObject> Find(string className, List<KeyValuePair<string, object>> equals, List<string> orderKeys, List<string> includes)
        {
            lock (Gate)
            {
                RequireServer();
                // Every matching row comes back, with no skip or limit; a Parse server returns at
                // most 100 results when a query sets no limit.
                IEnumerable<JObject> rows = ReadClass(className).OfType<JObject>()
                    .Where(row => equals.All(e => Matches(row, e.Key, e.Value)));
                foreach (string key in orderKeys)
                    rows = rows.OrderBy(row => row[key], TokenOrder.Instance); // stable
                List<JObject> result = rows.Select(r => (JObject)r.DeepClone()).ToList();

                var classes = new Dictionary<string, JArray>();
                // Each include key is read as one literal field name. A dotted path such as "a.b",
                // which a Parse server follows through nested pointers, therefore includes nothing
                // here.
                foreach (string key in includes)
                {
                    foreach (JObject row in result)
                    {
                        if (!(row[key] is JObject ptr) || (string)ptr["__type"] != "Pointer") continue;
                        string target = (string)ptr["className"];
                        if (target == null) continue;
                        if (!classes.TryGetValue(target, out JArray targetRows)) classes[target] = targetRows = ReadClass(target);
                        JObject found = targetRows.OfType<JObject>().FirstOrDefault(r => (string)r["objectId"] == (string)ptr["objectId"]);
                        if (found == null) continue;
                        var full = (JObject)found.DeepClone();
                        full["__type"] = "Object";
                        full["className"] = target;
                        row[key] = full;
                    }
                }
                return result;
            }
        }

        static bool Matches(JObject row, string key, object value)
        {
            JToken token = row[key];
            if (value is ParseObject p)
                return token is JObject o && (string)o["objectId"] == p.ObjectId && p.ObjectId != null;
            if (value == null) return token == null || token.Type == JTokenType.Null;
            if (token == null || token.Type == JTokenType.Null) return false;
            if (token is JArray arr && !(value is IEnumerable && !(value is string)))
                return arr.Any(e => ValueEquals(e, value));
            return ValueEquals(token, value);
        }

        static bool ValueEquals(JToken token, object value)
        {
            if (value is DateTime d)
            {
                DateTime? t = ReadDate(token);
                return t.HasValue && t.Value == d.ToUniversalTime();
            }
            if (token is JValue v)
            {
                if (IsNumber(v.Value) && IsNumber(value))
                    return Convert.ToDouble(v.Value, CultureInfo.InvariantCulture) == Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (v.Value is string s) return value is string vs && s == vs;
                if (v.Value is bool b) return value is bool vb && b == vb;
            }
            return JToken.DeepEquals(token, Encode(value));
        }

        static bool IsNumber(object o)
        {
            return o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long
                || o is ulong || o is float || o is double || o is decimal;
        }

        // Orders missing values first, then numbers, strings (ISO dates sort as text), booleans.
        sealed class TokenOrder : IComparer<JToken>
        {
            internal static readonly TokenOrder Instance = new TokenOrder();

            public int Compare(JToken a, JToken b)
            {
                int ra = Rank(a), rb = Rank(b);
                if (ra != rb) return ra.CompareTo(rb);
                switch (ra)
                {
                    case 1: return Convert.ToDouble(((JValue)a).Value, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(((JValue)b).Value, CultureInfo.InvariantCulture));
                    case 2: return string.CompareOrdinal(Text(a), Text(b));
                    case 3: return ((bool)a).CompareTo((bool)b);
                    default: return 0;
                }
            }

            static int Rank(JToken t)
            {
                if (t == null || t.Type == JTokenType.Null) return 0;
                if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) return 1;
                if (t.Type == JTokenType.String || (t is JObject o && (string)o["__type"] == "Date")) return 2;
                if (t.Type == JTokenType.Boolean) return 3;
                return 4;
            }

            static string Text(JToken t)
            {
                return t is JObject o ? (string)o["iso"] : (string)t;
            }
        }

        // ---- saving ----

        internal static void Save(ParseObject obj)
        {
            lock (Gate)
            {
                RequireServer();
                SaveLocked(obj, new HashSet<ParseObject>());
            }
        }

        static void SaveLocked(ParseObject obj, HashSet<ParseObject> saving)
        {
            if (!saving.Add(obj)) return;
            if (string.IsNullOrEmpty(obj.ClassName)) throw new ParseException(ParseException.ErrorCode.OtherCause, "ParseObject without a class name");
            List<KeyValuePair<string, object>> fields = obj.Snapshot();
            // objects that a field points to are saved first, so they have an id
            foreach (var f in fields)
                if (f.Value is ParseObject child && child.ObjectId == null) SaveLocked(child, saving);

            JArray rows = ReadClass(obj.ClassName);
            DateTime now = DateTime.UtcNow;
            JObject row;
            if (obj.ObjectId == null)
            {
                string id;
                do id = NewId(); while (rows.OfType<JObject>().Any(r => (string)r["objectId"] == id));
                row = new JObject { ["objectId"] = id, ["createdAt"] = now.ToString(IsoFormat, CultureInfo.InvariantCulture) };
                rows.Add(row);
                obj.ObjectId = id;
                obj.CreatedAt = now;
            }
            else
            {
                row = rows.OfType<JObject>().FirstOrDefault(r => (string)r["objectId"] == obj.ObjectId);
                if (row == null) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No " + obj.ClassName + " with objectId " + obj.ObjectId);
            }
            foreach (var f in fields) row[f.Key] = Encode(f.Value);
            row["updatedAt"] = now.ToString(IsoFormat, CultureInfo.InvariantCulture);
            WriteClass(obj.ClassName, rows);
            obj.UpdatedAt = now;
        }

        static string NewId()
        {
            var chars = new char[10];
            for (int i = 0; i < chars.Length; i++) chars[i] = IdChars[Random.Shared.Next(IdChars.Length)];
            return new string(chars);
        }

        /// <summary>A field value as stored JSON.</summary>
        internal static JToken Encode(object value)
        {
            switch (value)
            {
                case null:
                    return JValue.CreateNull();
                case JObject o when (string)o["__type"] == "Object":
                    return Pointer((string)o["className"], (string)o["objectId"]);
                case JToken t:
                    return t.DeepClone();
                case DateTime d:
                    return new JObject { ["__type"] = "Date", ["iso"] = d.ToUniversalTime().ToString(IsoFormat, CultureInfo.InvariantCulture) };
                case ParseObject p:
                    return Pointer(p.ClassName, p.ObjectId);
                case string s:
                    return new JValue(s);
                case IDictionary dict:
                    var jo = new JObject();
                    foreach (DictionaryEntry e in dict) jo[e.Key.ToString()] = Encode(e.Value);
                    return jo;
                case IEnumerable list:
                    var ja = new JArray();
                    foreach (object e in list) ja.Add(Encode(e));
                    return ja;
                default:
                    return JToken.FromObject(value);
            }
        }

        static JObject Pointer(string className, string objectId)
        {
            return new JObject { ["__type"] = "Pointer", ["className"] = className, ["objectId"] = objectId };
        }

        internal static DateTime? ReadDate(JToken token)
        {
            string text = token is JObject o ? (string)o["iso"] : token.Type == JTokenType.String ? (string)token : null;
            if (token.Type == JTokenType.Date) return ((DateTime)token).ToUniversalTime();
            if (text == null) return null;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime d))
                return d;
            return null;
        }

        // ---- files ----

        static void RequireServer()
        {
            if (!Directory.Exists(Folder))
                throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "No answer from the Parse server (stand-in store folder " + Folder + " does not exist)");
        }

        static JArray ReadClass(string className)
        {
            string path = Path.Combine(Folder, className + ".json");
            if (!File.Exists(path)) return new JArray();
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader) as JArray ?? new JArray();
            }
        }

        static void WriteClass(string className, JArray rows)
        {
            string path = Path.Combine(Folder, className + ".json");
            string temp = path + ".tmp";
            File.WriteAllText(temp, rows.ToString(Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
