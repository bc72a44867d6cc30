/*
 * Handler for PlayMakerParticleCollision with an empty body: nothing is written, and reading skips
 * one 4-byte marker and hands back the passed-in object unchanged.
 */
namespace FastSerializer
{
    public class PlayMakerHandleParticleCollisionSerializer : ISerializationHandler
    {
        public PlayMakerHandleParticleCollisionSerializer() : base(typeof(PlayMakerParticleCollision)) { }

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
