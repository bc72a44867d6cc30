/*
 * Stores a DHIdentifier as one named int field, ID. On reading, it fills the ID of the instance
 * passed in and then calls its Awake. Serialize writes the field through
 * SerializationWriter.SetValue, and Deserialize reads field names one at a time until it meets the
 * end-object marker.
 */
namespace FastSerializer
{
    public class DHIdentifierSerializer : ISerializationHandler
    {
        public DHIdentifierSerializer() : base(typeof(Dollhouse.Core.DHIdentifier)) { }

        public override void Serialize(object obj, SerializationWriter writer)
        {
            Dollhouse.Core.DHIdentifier unboxed = (Dollhouse.Core.DHIdentifier)obj;
            if (obj == null) { UnityEngine.Debug.Log("obj is null"); return; }
            if (unboxed == null) UnityEngine.Debug.Log("unboxed is null");
            writer.SetValue("ID", unboxed.ID);
            
        }

        public override object Deserialize(object obj, SerializationReader reader)
        {
            Dollhouse.Core.DHIdentifier unboxed = (Dollhouse.Core.DHIdentifier)obj;

            // Any field name other than ID is skipped with IgnoreField, so the loop keeps going
            // past fields it doesn't know.
            while (true)
            {
                string name = reader.reader.ReadString();
               
                if (name == "ID")
                {
                    unboxed.ID = reader.GetInt();
                }
                else if (name == SerializationWriter.endObject)
                {
                    break;
                }
                else reader.IgnoreField();
            }

            unboxed.Awake();
            return unboxed;
        }
    }
}
