/*
 * Handler for PlayMakerCollisionEnter2D with an empty body: nothing is written, and reading skips
 * one 4-byte marker and hands back the passed-in object unchanged.
 */
namespace FastSerializer
{
    public class PlayMakerHandleCollisionEnter2DSerializer : ISerializationHandler
    {
        public PlayMakerHandleCollisionEnter2DSerializer() : base(typeof(PlayMakerCollisionEnter2D)) { }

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
