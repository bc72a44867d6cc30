/*
 * Handler for PlayMakerTriggerEnter2D with an empty body: nothing is written, and reading skips
 * one 4-byte marker and returns the passed-in object unchanged.
 */
namespace FastSerializer
{
    public class PlayMakerHandleTriggerEnter2DSerializer : ISerializationHandler
    {
        public PlayMakerHandleTriggerEnter2DSerializer() : base(typeof(PlayMakerTriggerEnter2D)) { }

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
