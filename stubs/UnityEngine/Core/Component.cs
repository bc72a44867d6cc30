// Stand-in for UnityEngine's Component and Behaviour (not Unity): a part of a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject standInGameObject;

        public GameObject gameObject { get { return standInGameObject; } }

        public Transform transform { get { return standInGameObject == null ? null : standInGameObject.standInTransform; } }

        public override string name
        {
            get { return standInGameObject == null ? base.name : standInGameObject.name; }
            set { if (standInGameObject == null) base.name = value; else standInGameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return gameObject.tag == tag; }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }

        public void GetComponents<T>(List<T> results) { gameObject.GetComponents(results); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive) { return gameObject.GetComponentInChildren(type, includeInactive); }

        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObject.GetComponentsInChildren(includeInactive, results); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }

        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

        // ---- hooks for the other parts of the stand-in ----

        // A fragment for the host's `show` line (sprite, text, animator state, audio, particles).
        internal virtual string StandInDescribe() { return null; }

        // Right after the component joins its GameObject (before Awake).
        internal virtual void StandInAttached() { }

        // When the component is destroyed (before it compares equal to null).
        internal virtual void StandInDetached() { }

        // Instantiate: copy the state of `source` (same type) into this fresh component. `remap` maps
        // references into the original hierarchy onto the clone. Engine components copy all their own
        // fields except [NonSerialized] ones; scripts copy their serialized fields as Unity does.
        internal virtual void StandInCopyFrom(Component source, Func<object, object> remap)
        {
            StandIn.Cloner.CopyFields(source, this, remap);
        }
    }

    public class Behaviour : Component
    {
        bool behaviourEnabled = true;

        public bool enabled
        {
            get { return behaviourEnabled; }
            set
            {
                if (behaviourEnabled == value)
                    return;
                behaviourEnabled = value;
                StandInEnabledChanged();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return behaviourEnabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        // Called after `enabled` changed.
        internal virtual void StandInEnabledChanged() { }
    }
}
