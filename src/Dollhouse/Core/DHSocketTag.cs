/*
 * Holds serializable tag data: a socket tag with an offset, rotation, flip direction, hover-only
 * flag and sound clip, and a separate hover tag.
 */
using UnityEngine;

namespace Dollhouse.Core
{
    [System.Serializable]
    public class DHSocketTag
    {
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public DHTagsDefinitions.SensitiveType socketTag;
        public Vector2 offset;
        public float rotate;
        public FlipDirection flipping;
        public bool onlyDetectHover;
        public AudioClip enterClip;

        /// <summary>
        /// Leaves flipping at None and enterClip unset.
        /// </summary>
        public DHSocketTag(DHTagsDefinitions.SensitiveType socketTag, Vector2 offset, float rotate = 0f, bool hover = false)
        {
            this.socketTag = socketTag;
            this.offset = offset;
            this.rotate = rotate;
            onlyDetectHover = hover;
        }

        public DHSocketTag()
        {
        }

        /// <summary>
        /// The values combine as bits: Both (3) equals FlipX (1) plus FlipY (2).
        /// </summary>
        public enum FlipDirection : byte
        {
            None = 0,
            FlipX = 1,
            FlipY = 2,
            Both = 3,
        }
    }

    [System.Serializable]
    public class DHHoverTag
    {
        [TagType(DHTagsDefinitions.TagCategory.Type.Hover)]
        public DHTagsDefinitions.SensitiveType hoverTag;
    }
}
