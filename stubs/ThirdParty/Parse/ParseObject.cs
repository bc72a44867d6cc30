// Stand-in for the Parse SDK's ParseObject, its attributes and ParseException (not Parse): objects kept by the folder store of ParseStore.cs.
// Subclasses name their class with [ParseClassName("...")] and map properties to fields with
// [ParseFieldName("...")], reading and writing them through GetProperty<T>() / SetProperty(value).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className) { ClassName = className; }
        public string ClassName { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; }
    }

    public class ParseException : Exception
    {
        /// <summary>
        /// Only three error codes exist in this stub; the Parse SDK's ErrorCode enum has many more,
        /// and these three keep its values of -1, 100 and 101.
        /// </summary>
        public enum ErrorCode
        {
            OtherCause = -1,
            ConnectionFailed = 100,
            ObjectNotFound = 101
        }

        public ParseException(ErrorCode code, string message, Exception cause = null) : base(message, cause)
        {
            Code = code;
        }

        public ErrorCode Code { get; }
    }

    public class ParseObject
    {
        static readonly ConcurrentDictionary<string, Type> Subclasses = new ConcurrentDictionary<string, Type>();
        static readonly ConcurrentDictionary<(Type, string), string> FieldNames = new ConcurrentDictionary<(Type, string), string>();

        // Field values: CLR values set by the game, or JSON tokens read from the store.
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ParseObject() : this(null) { }

        public ParseObject(string className)
        {
            ClassName = className ?? ClassNameOf(GetType());
        }

        public string ClassName { get; }
        public string ObjectId { get; set; }
        public DateTime? CreatedAt { get; internal set; }
        public DateTime? UpdatedAt { get; internal set; }

        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
            Subclasses[ClassNameOf(typeof(T))] = typeof(T);
        }

        /// <summary>Inserts the object (new id, createdAt) or updates it, stamping updatedAt.</summary>
        public Task SaveAsync()
        {
            return Task.Run(() => ParseStore.Save(this));
        }

        public object this[string key]
        {
            get { return Get<object>(key); }
            set { lock (values) values[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public IEnumerable<string> Keys
        {
            get { lock (values) return new List<string>(values.Keys); }
        }

        public T Get<T>(string key)
        {
            if (!TryGetValue(key, out T result)) throw new KeyNotFoundException("Key " + key + " not found in " + ClassName);
            return result;
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            object raw;
            lock (values)
            {
                if (!values.TryGetValue(key, out raw))
                {
                    result = default(T);
                    return false;
                }
            }
            result = (T)ConvertTo(raw, typeof(T));
            return true;
        }

        protected T GetProperty<T>([CallerMemberName] string propertyName = null)
        {
            return TryGetValue(FieldNameOf(propertyName), out T result) ? result : default(T);
        }

        protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
        {
            this[FieldNameOf(propertyName)] = value;
        }

        string FieldNameOf(string propertyName)
        {
            return FieldNames.GetOrAdd((GetType(), propertyName), k =>
            {
                PropertyInfo p = k.Item1.GetProperty(k.Item2, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var a = p == null ? null : p.GetCustomAttribute<ParseFieldNameAttribute>(true);
                return a != null ? a.FieldName : k.Item2;
            });
        }

        // ---- store side ----

        internal static string ClassNameOf(Type t)
        {
            var a = t.GetCustomAttribute<ParseClassNameAttribute>(false);
            if (a != null) return a.ClassName;
            return t == typeof(ParseObject) ? null : t.Name;
        }

        internal static Type TypeOf(string className)
        {
            return className != null && Subclasses.TryGetValue(className, out Type t) ? t : typeof(ParseObject);
        }

        internal List<KeyValuePair<string, object>> Snapshot()
        {
            lock (values) return new List<KeyValuePair<string, object>>(values);
        }

        /// <summary>An object of the given type built from a stored row (or an included / pointed-to object).</summary>
        internal static ParseObject FromRow(JObject row, Type type, string className)
        {
            if (type == null || type == typeof(ParseObject) || type.IsAbstract) type = TypeOf(className);
            ParseObject o = type == typeof(ParseObject) ? new ParseObject(className) : (ParseObject)Activator.CreateInstance(type);
            foreach (JProperty p in row.Properties())
            {
                switch (p.Name)
                {
                    case "objectId": o.ObjectId = (string)p.Value; break;
                    case "createdAt": o.CreatedAt = ParseStore.ReadDate(p.Value); break;
                    case "updatedAt": o.UpdatedAt = ParseStore.ReadDate(p.Value); break;
                    case "__type":
                    case "className":
                        break;
                    default: o.values[p.Name] = p.Value; break;
                }
            }
            return o;
        }

        internal static object ConvertTo(object raw, Type target)
        {
            Type plain = Nullable.GetUnderlyingType(target) ?? target;
            if (raw is JToken token)
            {
                if (token.Type == JTokenType.Null) return Default(target);
                raw = Decode(token, plain);
            }
            if (raw == null) return Default(target);
            if (plain.IsInstanceOfType(raw)) return raw;
            if (raw is IEnumerable list && !(raw is string) && plain != typeof(string))
            {
                Type element = ElementType(plain);
                if (element != null)
                {
                    var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (object e in list) l.Add(ConvertTo(e, element));
                    if (plain.IsArray)
                    {
                        Array a = Array.CreateInstance(element, l.Count);
                        l.CopyTo(a, 0);
                        return a;
                    }
                    if (plain.IsInstanceOfType(l)) return l;
                }
            }
            if (plain.IsEnum) return Enum.ToObject(plain, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
            if (raw is IConvertible) return Convert.ChangeType(raw, plain, CultureInfo.InvariantCulture);
            throw new InvalidCastException("Cannot convert " + raw.GetType() + " to " + target);
        }

        // A JSON token as a CLR value, aiming at the wanted type.
        static object Decode(JToken token, Type wanted)
        {
            if (token is JObject obj)
            {
                string kind = (string)obj["__type"];
                if (kind == "Date") return ParseStore.ReadDate(obj);
                if (kind == "Pointer" || kind == "Object")
                    return FromRow(obj, typeof(ParseObject).IsAssignableFrom(wanted) ? wanted : null, (string)obj["className"]);
                var dict = new Dictionary<string, object>();
                foreach (JProperty p in obj.Properties()) dict[p.Name] = Decode(p.Value, typeof(object));
                return dict;
            }
            if (token is JArray arr)
            {
                Type element = ElementType(wanted) ?? typeof(object);
                var list = new List<object>();
                foreach (JToken e in arr) list.Add(e.Type == JTokenType.Null ? null : Decode(e, element));
                return list;
            }
            var v = (JValue)token;
            if ((wanted == typeof(DateTime)) && v.Type == JTokenType.String) return ParseStore.ReadDate(v);
            return v.Value;
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType)
            {
                Type[] args = t.GetGenericArguments();
                if (args.Length == 1) return args[0];
            }
            return null;
        }

        static object Default(Type t)
        {
            return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
        }
    }
}
