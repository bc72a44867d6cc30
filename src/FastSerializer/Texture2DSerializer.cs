/*
 * Writes a Texture2D reference as one UInt32 hash taken from the local reference table, with 0 for
 * null, and on reading resolves a nonzero hash through that same table.
 */
using SerializationUtilities;
using System;
using UnityEngine;

namespace FastSerializer
{
    public class Texture2DSerializer : ISerializationHandler
    {
        public static Texture2DSerializer Instance;

        public Texture2DSerializer() : base(typeof(Texture2D))
        {
            Instance = this;
        }

        public override void Serialize(object obj, SerializationWriter writer)
        {
            UnityEngine.Object texture = obj as UnityEngine.Object;
            uint hash = 0;
            if (texture != null)
                hash = ResourcesContainer.Instance.localReferences.GetHash(texture);

            writer.writer.Write(hash);
        }

        /// <summary>
        /// IgnorePattern runs on both paths. A zero hash returns null without looking anything up.
        /// </summary>
        public override object Deserialize(object obj, SerializationReader reader)
        {
            uint hash = reader.reader.ReadUInt32();
            if (hash != 0)
            {
                reader.IgnorePattern();
                return ResourcesContainer.Instance.localReferences.GetReference(hash);
            }
            reader.IgnorePattern();
            return null;
        }
    }
}
