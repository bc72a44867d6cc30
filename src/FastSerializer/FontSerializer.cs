/*
 * Stores a Font reference as a single uint hash looked up in the shared local reference table, and
 * maps the hash back to the object on read, writing 0 for null.
 */
using System;
using UnityEngine;

namespace FastSerializer
{
    public class FontSerializer : ISerializationHandler
    {

        public static FontSerializer Instance= null;

        public FontSerializer() : base(typeof(UnityEngine.Font))
        {
            // The static Instance holds the last handler constructed.
            Instance = this;
        }


        public override void Serialize(object obj, SerializationWriter writer)
        {
            var resource = obj as UnityEngine.Object;
            uint hash = 0;
            if (resource != null)
                hash = ResourcesContainer.Instance.localReferences.GetHash(resource);

            writer.writer.Write(hash);
        }


        public override object Deserialize(object obj, SerializationReader reader)
        {

            var hash = reader.reader.ReadUInt32();
            // A zero hash returns null without a table lookup.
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
