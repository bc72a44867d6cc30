/*
 * Declares an RComponent subclass that holds two sprites, a sprite renderer and one sensitive-type
 * value named as a socket type.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Custom.Hotel
{
    public class DHCBlanket : RComponent
    {
        public Sprite sprite0, sprite1;
        public SpriteRenderer inBedSprite;
        public DHTagsDefinitions.SensitiveType socketType;
    }
}
