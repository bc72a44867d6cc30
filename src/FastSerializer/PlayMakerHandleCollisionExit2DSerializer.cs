/*
 * Handler for PlayMakerCollisionExit2D with an empty body: nothing is written, and reading skips
 * one 4-byte marker and hands back the passed-in object unchanged.
 */
namespace FastSerializer
{
    public class PlayMakerHandleCollisionExit2DSerializer : ISerializationHandler
    {
        public PlayMakerHandleCollisionExit2DSerializer() : base(typeof(PlayMakerCollisionExit2D)) { }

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
