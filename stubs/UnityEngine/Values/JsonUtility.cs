// Stand-in for UnityEngine's JsonUtility (not Unity): Unity's serialization rules, handed on to Newtonsoft.Json through a contract resolver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // What is written: the public and [SerializeField] instance fields (not properties, not [NonSerialized],
    // not static or readonly) of the object passed in and, recursively, of [Serializable] classes and
    // structs; arrays and List<T> of those (not nested); enums as numbers; Unity structs by their fields
    // ({"x":..,"y":..}; Rect as x, y, width, height); UnityEngine.Object references as {"instanceID":N}.
    // A null string is written as "", a null array or list as [], a null reference as {"instanceID":0}, a
    // null [Serializable] class as a new instance (down to 10 levels).
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            Type t = obj.GetType();
            if (IsLeaf(t) || ElementType(t) != null)
                return "{}";
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            LevelWriter w = new LevelWriter(sw);
            w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
            w.Indentation = 4;
            w.IndentChar = ' ';
            LevelWriter outer = writing;
            writing = w;
            try
            {
                NewSerializer().Serialize(w, obj);
            }
            finally
            {
                writing = outer;
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            object target = CreateInstance(type);
            Populate(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
                throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json))
                return;
            Populate(json, objectToOverwrite);
        }

        static void Populate(string json, object target)
        {
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    NewSerializer().Populate(reader, target);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // ---- the rules ----

        const int MaxDepth = 10;
        static readonly Resolver resolver = new Resolver();
        [ThreadStatic] static LevelWriter writing;   // set while ToJson runs

        static JsonSerializer NewSerializer()
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = resolver,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                DateParseHandling = DateParseHandling.None,
                TypeNameHandling = TypeNameHandling.None,
                Culture = CultureInfo.InvariantCulture,
            });
        }

        // Primitive values that are written as they are.
        static bool IsLeaf(Type t)
        {
            return (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t == typeof(string) || t.IsEnum;
        }

        // The element type of an array or List<T>; null for anything else.
        static Type ElementType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsObjectRef(Type t) => typeof(Object).IsAssignableFrom(t);

        // A class or struct whose fields are serialized when it is a field's type.
        static bool IsSerializableClass(Type t)
        {
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsByRef || typeof(Delegate).IsAssignableFrom(t))
                return false;
            if (t.IsGenericTypeDefinition || t.ContainsGenericParameters)
                return false;
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsSerializableFieldType(Type t)
        {
            Type elem = ElementType(t);
            if (elem != null)
                return ElementType(elem) == null && (IsLeaf(elem) || IsObjectRef(elem) || IsSerializableClass(elem));
            if (t.IsArray)
                return false;
            return IsLeaf(t) || IsObjectRef(t) || IsSerializableClass(t);
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializableFieldType(f.FieldType);
        }

        // The engine's own component classes keep their state natively: their fields are not written.
        static bool IsEngineObjectType(Type t)
        {
            string ns = t.Namespace ?? "";
            return IsObjectRef(t) && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        // Serialized members of t, base classes first; a field hidden by a derived one of the same name gives way.
        static List<MemberInfo> Members(Type t)
        {
            List<MemberInfo> list = new List<MemberInfo>();
            if (t == typeof(Rect))
            {
                foreach (string name in new[] { "x", "y", "width", "height" })
                    list.Add(t.GetProperty(name));
                return list;
            }
            List<Type> chain = new List<Type>();
            for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
            {
                if (IsEngineObjectType(c))
                    break;
                chain.Insert(0, c);
            }
            Dictionary<string, int> byName = new Dictionary<string, int>();
            foreach (Type c in chain)
            {
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerializedField(f))
                        continue;
                    if (byName.TryGetValue(f.Name, out int at))
                    {
                        list[at] = f;
                    }
                    else
                    {
                        byName[f.Name] = list.Count;
                        list.Add(f);
                    }
                }
            }
            return list;
        }

        // A new object as FromJson makes it: the parameterless constructor if there is one, else a blank object.
        static object CreateInstance(Type t)
        {
            if (t.IsValueType)
                return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Writer that tells how deep it is.
        sealed class LevelWriter : JsonTextWriter
        {
            public LevelWriter(TextWriter w) : base(w) { }
            public int Level => Top;
        }

        sealed class Resolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsLeaf(objectType) || ElementType(objectType) != null || objectType == typeof(object)
                    || Nullable.GetUnderlyingType(objectType) != null || typeof(JToken).IsAssignableFrom(objectType))
                    return base.CreateContract(objectType);
                return CreateObjectContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (!objectType.IsAbstract && !objectType.IsInterface)
                {
                    c.DefaultCreator = () => CreateInstance(objectType);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Members(objectType);

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                Type t = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                p.PropertyName = member.Name;
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                p.ValueProvider = new Provider(member, t);
                if (IsObjectRef(t))
                    p.Converter = ObjectRefConverter.Instance;
                Type elem = ElementType(t);
                if (elem != null)
                {
                    p.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    if (IsObjectRef(elem))
                        p.ItemConverter = ObjectRefConverter.Instance;
                }
                return p;
            }
        }

        // Reads and writes one member; while writing it stands in Unity's values for nulls.
        sealed class Provider : IValueProvider
        {
            readonly FieldInfo field;
            readonly PropertyInfo property;
            readonly Type type;

            public Provider(MemberInfo member, Type type)
            {
                field = member as FieldInfo;
                property = member as PropertyInfo;
                this.type = type;
            }

            public object GetValue(object target)
            {
                object v = field != null ? field.GetValue(target) : property.GetValue(target);
                if (v != null || writing == null)
                    return v;
                if (type == typeof(string))
                    return "";
                if (type.IsArray)
                    return Array.CreateInstance(type.GetElementType(), 0);
                if (ElementType(type) != null)
                    return Activator.CreateInstance(type);
                if (IsObjectRef(type))
                    return ObjectRefConverter.NullRef;
                if (IsSerializableClass(type) && writing.Level < MaxDepth)
                    return CreateInstance(type);
                return null;
            }

            public void SetValue(object target, object value)
            {
                if (field != null)
                    field.SetValue(target, value);
                else
                    property.SetValue(target, value);
            }
        }

        // UnityEngine.Object references as {"instanceID":N}, found again by that id.
        sealed class ObjectRefConverter : JsonConverter
        {
            public static readonly ObjectRefConverter Instance = new ObjectRefConverter();
            public static readonly object NullRef = new object();   // a null reference field, written as id 0
            static readonly Dictionary<int, WeakReference> written = new Dictionary<int, WeakReference>();

            public override bool CanConvert(Type objectType) => IsObjectRef(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object o = value as Object;
                int id = o != null ? o.GetInstanceID() : 0;
                if (id != 0)
                {
                    lock (written)
                        written[id] = new WeakReference(o);
                }
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(id);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;
                JToken token = JToken.Load(reader);
                int id = token is JObject jo && jo["instanceID"] != null ? (int)jo["instanceID"] : 0;
                Object found = Find(id);
                return found != null && objectType.IsInstanceOfType(found) ? found : null;
            }

            // An object written in this run, else a live game object or component.
            static Object Find(int id)
            {
                if (id == 0)
                    return null;
                lock (written)
                {
                    if (written.TryGetValue(id, out WeakReference wr) && wr.Target is Object o && o != null)
                        return o;
                }
                // Only game objects and their components are searched once the written cache
                // misses. Unity resolves an instanceID against any loaded object, including
                // assets, so such an id gives null here where Unity would find the object.
                foreach (GameObject go in StandIn.Host.AllGameObjects())
                {
                    if (go.GetInstanceID() == id)
                        return go;
                    foreach (Component c in go.GetComponents<Component>())
                    {
                        if (c != null && c.GetInstanceID() == id)
                            return c;
                    }
                }
                return null;
            }
        }
    }
}
