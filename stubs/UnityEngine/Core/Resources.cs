// Stand-in for UnityEngine's Resources (not Unity): assets the start registers by path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        static string Norm(string path) { return path.Replace('\\', '/').Trim('/'); }

        internal static void StandInRegister(string path, Object asset) { assets.Add(new KeyValuePair<string, Object>(Norm(path), asset)); }

        internal static void StandInReset() { assets.Clear(); }

        static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            foreach (KeyValuePair<string, Object> kv in assets)
                if (Same(kv.Key, path) && kv.Value != null && systemTypeInstance.IsInstanceOfType(kv.Value))
                    return kv.Value;
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        // every asset at the path or in the folder under it
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> kv in assets)
            {
                bool inside = path.Length == 0 || Same(kv.Key, path)
                              || kv.Key.Length > path.Length && kv.Key[path.Length] == '/' && Same(kv.Key.Substring(0, path.Length), path);
                if (inside && kv.Value != null && systemTypeInstance.IsInstanceOfType(kv.Value))
                    found.Add(kv.Value);
            }
            Array arr = Array.CreateInstance(systemTypeInstance, found.Count);
            for (int i = 0; i < found.Count; i++)
                arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }

        /// <summary>
        /// Nothing is unloaded and the operation is already done when it is returned, where Unity
        /// frees unused assets over the frames that follow.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.StandInFinish();
            return op;
        }

    }
}
