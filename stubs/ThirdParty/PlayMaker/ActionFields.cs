// Stand-in for PlayMaker's (HutongGames.PlayMaker) action data handling (not PlayMaker): an action's fields saved as JSON with Unity's field rules, and bound to the Fsm's variables.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// One action as data: its type and its serialized fields (Unity's rules: public or [SerializeField],
    /// not [NonSerialized], of serializable types). References to UnityEngine.Objects are kept in
    /// objectReferences (so Instantiate can remap them) and the JSON holds their index.
    /// </summary>
    [Serializable]
    public class FsmActionData
    {
        public string typeName = "";
        public string json = "";
        public UnityEngine.Object[] objectReferences = new UnityEngine.Object[0];
    }

    internal static class ActionFields
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> Fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity would serialize on an object of type t (base class fields first).</summary>
        internal static FieldInfo[] SerializedFields(Type t)
        {
            return Fields.GetOrAdd(t, type =>
            {
                var chain = new List<Type>();
                for (Type c = type; c != null && c != typeof(object); c = c.BaseType) chain.Insert(0, c);
                var list = new List<FieldInfo>();
                foreach (Type c in chain)
                {
                    foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializableType(f.FieldType, true)) continue;
                        list.Add(f);
                    }
                }
                return list.ToArray();
            });
        }

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition) return false;
            if (t.IsValueType) return t.IsSerializable || t.Namespace == "UnityEngine";
            // Any concrete [Serializable] class passes this test, including .NET's Dictionary<,>,
            // which Unity does not serialize, so such a field is saved and bound here while Unity
            // would drop it.
            return t.IsClass && !t.IsAbstract && t.IsSerializable;
        }

        // ---- saving and loading actions ----

        internal static FsmActionData Save(FsmStateAction action)
        {
            var refs = new List<UnityEngine.Object>();
            string json = JsonConvert.SerializeObject(action, action.GetType(), Settings(new ObjectRefConverter(refs, null)));
            return new FsmActionData
            {
                typeName = NamedVariable.NameOfType(action.GetType()),
                json = json,
                objectReferences = refs.ToArray()
            };
        }

        internal static FsmStateAction Load(FsmActionData data)
        {
            if (data == null) return null;
            Type t = NamedVariable.TypeByName(data.typeName);
            if (t == null || !typeof(FsmStateAction).IsAssignableFrom(t))
            {
                Debug.LogError("PlayMaker stand-in: unknown action type " + data.typeName);
                return null;
            }
            var action = (FsmStateAction)Activator.CreateInstance(t);
            if (!string.IsNullOrEmpty(data.json))
                JsonConvert.PopulateObject(data.json, action, Settings(new ObjectRefConverter(null, data.objectReferences)));
            return action;
        }

        static JsonSerializerSettings Settings(JsonConverter refs)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = UnityRulesResolver.Instance,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                Converters = { refs }
            };
        }

        sealed class UnityRulesResolver : DefaultContractResolver
        {
            internal static readonly UnityRulesResolver Instance = new UnityRulesResolver();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (typeof(UnityEngine.Object).IsAssignableFrom(objectType)) return new List<MemberInfo>();
                return SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                return p;
            }
        }

        // Writes a UnityEngine.Object as its index in a side list (-1 for none) and reads it back.
        sealed class ObjectRefConverter : JsonConverter
        {
            readonly List<UnityEngine.Object> saving;
            readonly UnityEngine.Object[] loading;

            internal ObjectRefConverter(List<UnityEngine.Object> saving, UnityEngine.Object[] loading)
            {
                this.saving = saving;
                this.loading = loading;
            }

            public override bool CanConvert(Type objectType)
            {
                return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as UnityEngine.Object;
                if (o == null || saving == null)
                {
                    writer.WriteValue(-1);
                    return;
                }
                int index = saving.FindIndex(x => ReferenceEquals(x, o));
                if (index < 0)
                {
                    index = saving.Count;
                    saving.Add(o);
                }
                writer.WriteValue(index);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType != JsonToken.Integer) return null;
                int index = Convert.ToInt32(reader.Value);
                if (loading == null || index < 0 || index >= loading.Length) return null;
                UnityEngine.Object o = loading[index];
                return o != null && objectType.IsInstanceOfType(o) ? o : null;
            }
        }

        // ---- binding to the Fsm's variables ----

        /// <summary>
        /// Prepares an action's fields as Unity's deserialization would leave them (no null strings, arrays,
        /// lists or serializable class instances) and binds every variable field that names a variable
        /// (UseVariable + Name) to the Fsm's variable of that name and kind.
        /// </summary>
        internal static void Bind(object target, Fsm fsm, int depth = 0)
        {
            if (target == null || depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                object bound = BindValue(value, f.FieldType, fsm, depth);
                if (!ReferenceEquals(bound, value)) f.SetValue(target, bound);
            }
        }

        static object BindValue(object value, Type type, Fsm fsm, int depth)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || type.IsValueType)
                return value;
            if (type == typeof(string)) return value ?? "";
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var array = (Array)value ?? Array.CreateInstance(et, 0);
                for (int i = 0; i < array.Length; i++)
                {
                    object e = array.GetValue(i);
                    object b = BindValue(e, et, fsm, depth + 1);
                    if (!ReferenceEquals(e, b)) array.SetValue(b, i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)value ?? (IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                {
                    object e = list[i];
                    object b = BindValue(e, et, fsm, depth + 1);
                    if (!ReferenceEquals(e, b)) list[i] = b;
                }
                return list;
            }
            if (value == null)
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
                value = Activator.CreateInstance(type);
            }
            if (value is NamedVariable nv)
            {
                if (nv.UseVariable && !string.IsNullOrEmpty(nv.Name))
                {
                    NamedVariable found = fsm.Variables.Find(nv.Name, type);
                    if (found != null) return found;
                }
                return nv;
            }
            if (value is FsmVar fv)
            {
                fv.Bind(fsm);
                return fv;
            }
            Bind(value, fsm, depth + 1);
            return value;
        }
    }
}
