// Stand-in engine helper (not Unity): Instantiate as a deep clone of the hierarchy with serialized fields copied and inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static UnityEngine.Object Instantiate(UnityEngine.Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component comp)
                srcGo = comp.gameObject;
            if (srcGo == null)
            {
                UnityEngine.Object copy = original is ScriptableObject so ? CloneScriptable(so) : original.StandInClone();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    Messages.Call(copy, "Awake", null, false, out bool f);
                    Messages.Call(copy, "OnEnable", null, false, out f);
                }
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Transform src = srcGo.transform;
            Lifecycle.Suspend();
            GameObject root;
            try
            {
                // build the objects inactive-free but outside any scene, then copy the state
                Lifecycle.assetDepth++;
                try
                {
                    root = CloneTree(srcGo, map);
                }
                finally
                {
                    Lifecycle.assetDepth--;
                }
                foreach (KeyValuePair<object, object> kv in map)
                    if (kv.Key is Component sc)
                        ((Component)kv.Value).StandInCopyFrom(sc, o => o != null && map.TryGetValue(o, out object m) ? m : o);

                // place the root
                root.name = srcGo.name + "(Clone)";
                SetAssetFlag(root, parent != null ? parent.gameObject.standInAsset : Lifecycle.assetDepth > 0);
                Transform rt = root.transform;
                if (!root.standInAsset && parent == null)
                {
                    root.standInScene = UnityEngine.SceneManagement.SceneManager.ActiveData;
                    root.standInScene.roots.Add(rt);
                }
                if (position.HasValue)
                {
                    rt.lp = src.lp;
                    rt.ls = src.ls;
                    if (parent != null)
                        Lifecycle.Reparent(rt, parent);
                    rt.position = position.Value;
                    rt.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    if (worldStays)
                    {
                        rt.position = src.position;
                        rt.rotation = src.rotation;
                        rt.localScale = src.lossyScale;
                        rt.SetParent(parent, true);
                    }
                    else
                    {
                        rt.lp = src.lp;
                        rt.lr = src.lr;
                        rt.ls = src.ls;
                        Lifecycle.Reparent(rt, parent);
                    }
                }
                else
                {
                    rt.lp = src.position;
                    rt.lr = src.rotation;
                    rt.ls = src.ls;
                }
            }
            finally
            {
                Lifecycle.Resume();
            }
            object result;
            map.TryGetValue(original, out result);
            return (UnityEngine.Object)result;
        }

        static void SetAssetFlag(GameObject go, bool asset)
        {
            go.standInAsset = asset;
            foreach (Transform t in go.transform.children)
                SetAssetFlag(t.gameObject, asset);
        }

        // New objects for go and its subtree (components created, not yet filled), recorded in map.
        static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
        {
            GameObject c = new GameObject(go.name);
            map[go] = c;
            c.layer = go.layer;
            c.tag = go.tag;
            c.isStatic = go.isStatic;
            c.hideFlags = go.hideFlags;
            Transform st = go.transform;
            Transform ct = st.GetType() == typeof(Transform) ? c.transform : (Transform)c.AddComponent(st.GetType());
            ct.lp = st.lp;
            ct.lr = st.lr;
            ct.ls = st.ls;
            map[st] = ct;
            foreach (Component sc in go.components)
            {
                if (sc is Transform || sc.standInDestroyed)
                    continue;
                Component cc = (Component)Activator.CreateInstance(sc.GetType(), true);
                cc.standInGameObject = c;
                c.components.Add(cc);
                cc.StandInAttached();
                cc.hideFlags = sc.hideFlags;
                if (cc is Behaviour cb)
                    cb.enabled = ((Behaviour)sc).enabled;
                if (cc is MonoBehaviour mb)
                    Lifecycle.RegisterClone(mb);
                map[sc] = cc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                Transform t = cg.transform;
                t.parentT = ct;
                ct.children.Add(t);
            }
            if (!go.activeSelf)
                c.SetActive(false);
            return c;
        }

        // ---- field copying ----

        static bool IsScript(Type t) { return typeof(MonoBehaviour).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t); }

        static bool IsEngine(Type t) { return t.Assembly == typeof(Cloner).Assembly; }

        // The fields Instantiate copies for a component type: Unity's serialized fields for scripts (public or
        // [SerializeField]); for the stand-in's engine types all their own fields. Never [NonSerialized] ones,
        // nor fields whose type Unity cannot serialize (those keep what the new object's constructor gave).
        static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fs))
                return fs;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Transform) && t != typeof(ScriptableObject) && t != typeof(UnityEngine.Object)
                 && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !Serializable(f.FieldType))
                        continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
                        continue;
                    list.Add(f);
                }
            }
            fs = list.ToArray();
            fieldCache[type] = fs;
            return fs;
        }

        // Unity's rule for what a field may hold and still be serialized (engine classes count as Unity's own).
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Element(t.GetGenericArguments()[0]);
            // Unlike Unity, where a field marked [SerializeReference] may hold an interface or
            // abstract type and Instantiate copies its value, this stub treats such field types as
            // not serializable. FieldsOf then drops the field, and the clone keeps whatever its
            // constructor set.
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
                return false;
            return IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        static bool Element(Type e)
        {
            if (e.IsArray || e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>))
                return false;
            return Serializable(e);
        }

        internal static void CopyFields(object src, object dst, Func<object, object> remap)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), remap, 0));
        }

        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        // A struct made of numbers alone copies by value.
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum)
                return true;
            if (!t.IsValueType)
                return false;
            if (plain.TryGetValue(t, out bool p))
                return p;
            plain[t] = true;
            p = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!Plain(f.FieldType))
                    p = false;
            plain[t] = p;
            return p;
        }

        static object Copy(object v, Func<object, object> remap, int depth)
        {
            // A null value stays null in the clone in this stub, whereas Unity, which does not
            // support null for fields of plain [Serializable] classes, gives such a field a new
            // default instance when it serializes the copy.
            if (v == null)
                return null;
            if (v is UnityEngine.Object)
                return remap(v);
            Type t = v.GetType();
            if (v is string || Plain(t))
                return v;
            if (depth >= MaxDepth)
                return t.IsValueType ? v : null;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    r.SetValue(Copy(a.GetValue(i), remap, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList r = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object o in src)
                    r.Add(Copy(o, remap, depth + 1));
                return r;
            }
            if (!Serializable(t))
                return v;
            object copy;
            if (t.IsValueType)
                copy = System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(v);   // a new box
            else
            {
                try
                {
                    copy = Activator.CreateInstance(t, true);
                }
                catch (Exception)
                {
                    copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                }
            }
            foreach (FieldInfo f in FieldsOf(t))
                f.SetValue(copy, Copy(f.GetValue(v), remap, depth + 1));
            return copy;
        }

        // Instantiate of a ScriptableObject: a fresh one with the serialized fields copied.
        internal static UnityEngine.Object CloneScriptable(ScriptableObject so)
        {
            ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
            CopyFields(so, copy, o => o);
            return copy;
        }
    }
}
