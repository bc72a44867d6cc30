// Stand-in engine helper (not Unity): the GetComponent family's searches (self first, then depth-first children; up the parents).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Searches a GameObject's component list for a type in the orders the GetComponent family
    /// uses: the object alone, the object and then each child subtree depth-first (Collect stops at
    /// the first match when only one is wanted), or the object and each parent in turn. Without
    /// includeInactive, a downward search from an object whose StandInActiveChain is false finds
    /// nothing, and an upward search passes over such objects.
    /// </summary>
    internal static class Query
    {
        public static T First<T>(GameObject go)
        {
            foreach (Component c in go.components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public static Component First(GameObject go, Type type)
        {
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public static List<T> All<T>(GameObject go)
        {
            List<T> list = new List<T>();
            foreach (Component c in go.components)
                if (c is T t)
                    list.Add(t);
            return list;
        }

        public static List<T> Cast<T>(List<Component> list)
        {
            List<T> r = new List<T>(list.Count);
            foreach (Component c in list)
                r.Add((T)(object)c);
            return r;
        }

        // children: self and the whole subtree depth-first; inactive objects skipped unless includeInactive
        public static List<Component> All(GameObject go, Type type, bool children, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            if (!children)
            {
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c))
                        list.Add(c);
                return list;
            }
            if (!includeInactive && !go.StandInActiveChain)
                return list;
            Collect(go, type, includeInactive, list, false);
            return list;
        }

        static bool Collect(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly)
                        return true;
                }
            foreach (Transform t in go.standInTransform.children)
                if (includeInactive || t.gameObject.activeSelf)
                    if (Collect(t.gameObject, type, includeInactive, list, firstOnly))
                        return true;
            return false;
        }

        public static Component InChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.StandInActiveChain)
                return null;
            List<Component> list = new List<Component>(1);
            Collect(go, type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public static Component InParent(GameObject go, Type type, bool includeInactive)
        {
            for (Transform t = go.standInTransform; t != null; t = t.parentT)
            {
                GameObject g = t.gameObject;
                if (!includeInactive && !g.StandInActiveChain)
                    continue;
                Component c = First(g, type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public static List<Component> AllInParent(GameObject go, Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            for (Transform t = go.standInTransform; t != null; t = t.parentT)
            {
                GameObject g = t.gameObject;
                if (!includeInactive && !g.StandInActiveChain)
                    continue;
                foreach (Component c in g.components)
                    if (type.IsInstanceOfType(c))
                        list.Add(c);
            }
            return list;
        }
    }
}
