/*
 * Handler for PlayMakerFixedUpdate with an empty body: Serialize writes nothing, and Deserialize
 * skips one 4-byte marker and returns the object it was given.
 */
namespace FastSerializer
{
    public class PlayMakerFixedUpdateSerializer : ISerializationHandler
    {
        public PlayMakerFixedUpdateSerializer() : base(typeof(PlayMakerFixedUpdate)) { }

        public override void Serialize(object obj, SerializationWriter writer)
        {
            //never used normaly
        }

        public override object Deserialize(object obj, SerializationReader reader)
        {
            reader.IgnorePattern();
            return obj;
        }
    }
}
