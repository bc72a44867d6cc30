// Stand-in engine helper (not Unity): finds and calls script messages (Awake, Update, ...) by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        // The methods of that name declared by the most-derived class that declares one (private or inherited).
        static MethodInfo[] Find(Type type, string name)
        {
            var key = (type, name);
            if (cache.TryGetValue(key, out MethodInfo[] found))
                return found;
            found = Array.Empty<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                List<MethodInfo> list = null;
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition)
                        (list ??= new List<MethodInfo>()).Add(m);
                if (list != null)
                {
                    found = list.ToArray();
                    break;
                }
            }
            cache[key] = found;
            return found;
        }

        public static bool Has(Type type, string name) { return Find(type, name).Length > 0; }

        // Pick an overload: one parameter when an argument is given (or none exists without), else none.
        static MethodInfo Pick(MethodInfo[] ms, object arg, bool hasArg, out object[] args)
        {
            args = null;
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                    none ??= m;
                else if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null
                                                       : ps[0].ParameterType.IsInstanceOfType(arg)))
                    one ??= m;
            }
            if (hasArg && arg != null && one != null)
            {
                args = new object[] { arg };
                return one;
            }
            if (none != null)
                return none;
            if (one != null)
            {
                ParameterInfo p = one.GetParameters()[0];
                args = new object[] { arg ?? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null) };
                return one;
            }
            return null;
        }

        // Calls the message on target; logs (and swallows) what the script throws, as Unity does.
        public static object Call(object target, string name, object arg, bool hasArg, out bool found)
        {
            MethodInfo m = Pick(Find(target.GetType(), name), arg, hasArg, out object[] args);
            found = m != null;
            if (m == null)
                return null;
            return Invoke(target, m, args);
        }

        public static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                Debug.LogException(inner);
                return null;
            }
        }

        // Calls the message on a behaviour; an IEnumerator result starts as a coroutine.
        public static bool CallBehaviour(MonoBehaviour b, string name, object arg, bool hasArg)
        {
            object r = Call(b, name, arg, hasArg, out bool found);
            if (r is IEnumerator e && b.gameObject != null && b.gameObject.activeInHierarchy)
                Scheduler.Start(b, e, null);
            return found;
        }

        // SendMessage: every MonoBehaviour of go that has the method (enabledOnly: skip disabled ones).
        public static bool Send(GameObject go, string name, object arg, bool enabledOnly)
        {
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.standInDestroyed)
                    continue;
                if (enabledOnly && !b.enabled)
                    continue;
                if (CallBehaviour(b, name, arg, true))
                    any = true;
            }
            return any;
        }
    }
}
