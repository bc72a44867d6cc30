/*
 * Lets serializable objects refer to scene components and game objects by the integer ID of their
 * DHIdentifier instead of by a direct reference. RComponent and RGameObject each keep a static
 * list of weak references to every instance constructed, so the list never keeps an instance
 * alive. AssignAllComponents and AssignAllGameObjects walk those lists and rebuild each live
 * wrapper's target from the identifiers currently in the scene. Implicit conversions go both ways,
 * so a wrapper can be made from a component or game object and read back as one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{
    [Serializable]
    public class RComponent : DHIdentifierHolder
    {
        /// <summary>
        /// Kept directly by Unity serialization, and overwritten whenever AssignAllComponents finds
        /// a matching identifier.
        /// </summary>
        [SerializeField]
        Component target;

        /// <summary>
        /// Hash of the wrapped component's concrete type from
        /// FastSerializer.SerializationTypes.HashType, mapped back to a Type during reassignment.
        /// </summary>
        public uint typeID;

        /// <summary>
        /// Locked on every access, because constructors and finalizers can run on different
        /// threads.
        /// </summary>
        static List<WeakReference> referencedComponents = new List<WeakReference>();

        public RComponent()
        {
            lock (referencedComponents)
            {
                referencedComponents.Add(new WeakReference(this));
            }
        }

        /// <summary>
        /// Prunes only the dead entries, since this instance's own weak reference may already be
        /// reported dead by the time the finalizer runs.
        /// </summary>
        ~RComponent()
        {
            lock (referencedComponents)
            {
                referencedComponents.RemoveAll(r => !r.IsAlive);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if target is not a T, and returns null when nothing
        /// is assigned.
        /// </summary>
        public T GetTarget<T>() where T : Component
        {
            return (T)target;
        }

        /// <summary>
        /// Returns every T on the target's GameObject, not only the stored component, or an empty
        /// array when unassigned.
        /// </summary>
        public T[] GetTargets<T>() where T : Component
        {
            if (target != null)
            {
                return target.GetComponents<T>();
            }

            return new T[0];
        }

        public bool GetTarget<T>(ref T fill) where T : Component
        {
            fill = (T)target;

            if (fill != null)
            {
                return true;
            }

            return false;
        }

        public bool IsAssigned()
        {
            return target != null;
        }

        /// <summary>
        /// An ID-to-identifier map is built first, so each wrapper costs one dictionary lookup
        /// instead of a scene search.
        /// </summary>
        public static void AssignAllComponents()
        {
            Dictionary<int, DHIdentifier> KeyList = new Dictionary<int, DHIdentifier>();
            var list = DHUtilities.FindAllComponentsOfType<DHIdentifier>();
            for (int i = 0; i < list.Count; i++)
            {
                // When two identifiers share an ID, the first one found wins.
                if (!KeyList.ContainsKey(list[i].ID))
                {
                    KeyList.Add(list[i].ID, list[i]);
                }
            }

            WeakReference[] references;
            // The list is copied under the lock and walked outside it, so constructors on other
            // threads are not blocked during GetComponent calls.
            lock (referencedComponents)
            {
                references = referencedComponents.ToArray();
            }
            int count = references.Length;
            for (int i = 0; i < count; ++i)
            {
                RComponent reference = references[i].Target as RComponent;
                if (reference == null)
                {
                    continue;
                }

                Type type = FastSerializer.SerializationTypes.GetType(reference.typeID);

                // Wrappers whose typeID no longer maps to a type are skipped and keep their
                // previous target.
                if (type != null)
                {
                    DHIdentifier id = null;
                    if (KeyList.TryGetValue(reference.ID, out id))
                    {
                        reference.target = id.GetComponent(type);
                    }
                }
            }

        }

        public static implicit operator Component(RComponent rComponent)
        {
            return rComponent.target;
        }

        /// <summary>
        /// A component without an identifier yields an unassigned wrapper with ObjectID 0 and
        /// typeID 0.
        /// </summary>
        public static implicit operator RComponent(Component component)
        {
            RComponent rComp = new RComponent();

            DHIdentifier identifier = component.GetIdentifier();

            if (identifier != null)
            {
                rComp.ObjectID = identifier.ID;
                rComp.typeID = FastSerializer.SerializationTypes.HashType(component.GetType());
                rComp.target = component;
            }

            return rComp;
        }
    }

    [Serializable]
    public class RGameObject : DHIdentifierHolder
    {
        /// <summary>
        /// Same weak-reference registry scheme as RComponent, but only the game object is stored,
        /// so no type hash is needed.
        /// </summary>
        [SerializeField]
        GameObject target;

        static List<WeakReference> referencedGameObjects = new List<WeakReference>();

        public RGameObject()
        {
            lock (referencedGameObjects)
            {
                referencedGameObjects.Add(new WeakReference(this));
            }
        }

        ~RGameObject()
        {
            lock (referencedGameObjects)
            {
                referencedGameObjects.RemoveAll(r => !r.IsAlive);
            }
        }

        public bool IsAssigned()
        {
            return target != null;
        }

        /// <summary>
        /// Uses the same lookup as AssignAllComponents, keeping the first identifier per ID and
        /// assigning the identifier's whole game object.
        /// </summary>
        public static void AssignAllGameObjects()
        {
            Dictionary<int, DHIdentifier> KeyList = new Dictionary<int, DHIdentifier>();
            var list = DHUtilities.FindAllComponentsOfType<DHIdentifier>();

            for (int i = 0; i < list.Count; i++)
            {
                if (!KeyList.ContainsKey(list[i].ID))
                {
                    KeyList.Add(list[i].ID, list[i]);
                }
            }

            WeakReference[] references;
            lock (referencedGameObjects)
            {
                references = referencedGameObjects.ToArray();
            }
            int count = references.Length;
            for (int i = 0; i < count; ++i)
            {
                RGameObject reference = references[i].Target as RGameObject;
                if (reference == null)
                {
                    continue;
                }

                DHIdentifier id = null;
                if (KeyList.TryGetValue(reference.ID, out id))
                {
                    reference.target = id.gameObject;
                }
            }
        }

        [FastSerializer.IgnoreFastSerialize]
        public GameObject Target
        {
            get
            {
                return target;
            }
            private set
            {
                // A value without an identifier is ignored, leaving both ObjectID and target
                // unchanged.
                DHIdentifier identifier = value.GetIdentifier();

                if (identifier != null)
                {
                    ObjectID = identifier.ID;
                    target = value;
                }
            }
        }

        public static implicit operator GameObject(RGameObject rGameObject)
        {
            return rGameObject.target;
        }

        /// <summary>
        /// Goes through the Target setter so ObjectID is filled in from the game object's
        /// identifier.
        /// </summary>
        public static implicit operator RGameObject(GameObject gameObject)
        {
            RGameObject rGameObject = new RGameObject();

            rGameObject.Target = gameObject;

            return rGameObject;
        }
    }
}
