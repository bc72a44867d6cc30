/*
 * Writes a GameObject as a flag saying whether it is a prefab, followed either by the prefab's
 * uint hash from the local reference table or by the instance ID of its Transform. On read,
 * prefabs are resolved through the table. Scene objects are resolved through
 * PrefabSerializer.componentsInstances, which maps an instance ID to a component, and that
 * component's GameObject is returned.
 */
using UnityEngine;

namespace FastSerializer
{
    public class GameObjectSerializer : ISerializationHandler
    {

        public static GameObjectSerializer Instance= null;

        public GameObjectSerializer() : base(typeof(UnityEngine.GameObject))
        {
            Instance = this;
        }

        public override void Serialize(object obj, SerializationWriter writer)
        {

            var go = obj as GameObject;
            if(go != null)
            {
                bool pref = DHUtilities.IsPrefab(go);
                
                writer.writer.Write(pref);
                
                if(pref)
                {
                    uint hash = 0;
                    if (go != null)
                        hash = ResourcesContainer.Instance.localReferences.GetHash(go);
                    
                    writer.writer.Write(hash);
                }
                else
                {
                    writer.writer.Write(go.transform.GetInstanceID());
                }
            
                
            }else{
                // Null is written as a prefab with hash 0; the int 0 takes the same four bytes
                // that Deserialize reads as a uint, so it reads back as null.
                writer.writer.Write(true);
                writer.writer.Write(0);
            }
        }


        public override object Deserialize(object obj, SerializationReader reader)
        {
            bool isPrefab = reader.reader.ReadBoolean();
            if(isPrefab)
            {
                var hash = reader.reader.ReadUInt32();
                if (hash != 0)
                {
                    reader.IgnorePattern();
                    return ResourcesContainer.Instance.localReferences.GetReference(hash);
                }
            }else{
                int id = reader.reader.ReadInt32();
                Component outcome = null;
                // A missing ID returns null rather than raising an error.
                if(PrefabSerializer.componentsInstances.TryGetValue(id, out outcome))
                {
                    reader.IgnorePattern();
                    return outcome.gameObject;
                }
            }

            reader.IgnorePattern();
            return null;

        }

    }

}
