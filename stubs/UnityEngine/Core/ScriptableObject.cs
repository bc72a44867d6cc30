// Stand-in for UnityEngine's ScriptableObject (not Unity): a data object outside any scene.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            StandIn.Messages.Call(so, "Awake", null, false, out bool found);
            StandIn.Messages.Call(so, "OnEnable", null, false, out found);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
