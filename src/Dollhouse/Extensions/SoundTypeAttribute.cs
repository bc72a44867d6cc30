using System;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Tells which category of sounds a field picks from.
    /// </summary>
    [FastSerializer.IgnoreFastSerialize]
    [AttributeUsageAttribute(AttributeTargets.Field)]
    public class SoundTypeAttribute : Attribute
    {
        public SoundCategory category;

        public SoundTypeAttribute(SoundCategory category)
        {
            this.category = category;
        }
    }

    public enum SoundCategory
    {
        ChoppingFood,
    }
}
