using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{
    [Serializable]
    public class RComponent : DHIdentifierHolder
    {
        [SerializeField]
        Component target;

        public uint typeID;

        static List<RComponent> referencedComponents = new List<RComponent>();

        public RComponent()
        {
            referencedComponents.Add(this);
        }

        ~RComponent()
        {
            referencedComponents.Remove(this);
        }

        public T GetTarget<T>() where T : Component
        {
            return (T)target;
        }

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

        public static void AssignAllComponents()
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

            int count = referencedComponents.Count;
            for (int i = 0; i < count; ++i)
            {
                Type type = FastSerializer.SerializationTypes.GetType(referencedComponents[i].typeID);

                if (type != null)
                {
                    DHIdentifier id = null;
                    if (KeyList.TryGetValue(referencedComponents[i].ID, out id))
                    {
                        referencedComponents[i].target = id.GetComponent(type);
                    }
                }
            }

        }

        public static implicit operator Component(RComponent rComponent)
        {
            return rComponent.target;
        }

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
        [SerializeField]
        GameObject target;

        static List<RGameObject> referencedGameObjects = new List<RGameObject>();

        public RGameObject()
        {
            referencedGameObjects.Add(this);
        }

        ~RGameObject()
        {
            referencedGameObjects.Remove(this);
        }

        public bool IsAssigned()
        {
            return target != null;
        }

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

            int count = referencedGameObjects.Count;
            for (int i = 0; i < count; ++i)
            {
                DHIdentifier id = null;
                if (KeyList.TryGetValue(referencedGameObjects[i].ID, out id))
                {
                    referencedGameObjects[i].target = id.gameObject;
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

        public static implicit operator RGameObject(GameObject gameObject)
        {
            RGameObject rGameObject = new RGameObject();

            rGameObject.Target = gameObject;

            return rGameObject;
        }
    }
}
