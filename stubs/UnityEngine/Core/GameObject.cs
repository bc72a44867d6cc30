// Stand-in for UnityEngine's GameObject (not Unity): components, activation, tags, layers, scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform standInTransform;
        internal SceneData standInScene;     // the scene of a root object (null for a prefab asset)
        internal bool standInAsset;          // part of a prefab built by the host: no scene, no lifecycle
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            StandIn.Lifecycle.InitGameObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
        }

        public Transform transform { get { return standInTransform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here; Unity throws a UnityException when the tag is not defined
        /// in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public Scene scene
        {
            get
            {
                Transform t = standInTransform;
                while (t.parentT != null)
                    t = t.parentT;
                return new Scene(t.gameObject.standInScene);
            }
        }

        public bool activeSelf { get { return active; } }

        // a prefab asset is never active in the hierarchy (it is in no scene)
        public bool activeInHierarchy { get { return !standInAsset && StandInActiveChain; } }

        // this object and all its parents are activeSelf (what the GetComponent family looks at)
        internal bool StandInActiveChain
        {
            get
            {
                for (Transform t = standInTransform; t != null; t = t.parentT)
                    if (!t.gameObject.active)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object is ignored silently here; in Unity, calling SetActive on a
            // destroyed GameObject throws a MissingReferenceException.
            if (active == value || standInDestroyed)
                return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now)
                StandIn.Lifecycle.ActiveChanged(this, now);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return StandIn.Lifecycle.AddComponent(this, componentType);
        }

        public T GetComponent<T>() { return StandIn.Query.First<T>(this); }

        public Component GetComponent(Type type) { return StandIn.Query.First(this, type); }

        public T[] GetComponents<T>() { return StandIn.Query.All<T>(this).ToArray(); }

        public Component[] GetComponents(Type type) { return StandIn.Query.All(this, type, false, false).ToArray(); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(StandIn.Query.All<T>(this));
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = StandIn.Query.InChildren(this, typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return StandIn.Query.InChildren(this, type, includeInactive);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return StandIn.Query.Cast<T>(StandIn.Query.All(this, typeof(T), true, includeInactive)).ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(StandIn.Query.Cast<T>(StandIn.Query.All(this, typeof(T), true, includeInactive)));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return StandIn.Query.All(this, type, true, includeInactive).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            Component c = StandIn.Query.InParent(this, typeof(T), false);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInParent(Type type) { return StandIn.Query.InParent(this, type, false); }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return StandIn.Query.Cast<T>(StandIn.Query.AllInParent(this, typeof(T), includeInactive)).ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = StandIn.Messages.Send(this, methodName, value, false);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
