/*
 * A component with no methods whose only data is one public AudioClip field, sound.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaPictureOnTheWall))]
    public class DHCCinemaPictureOnTheWall : RComponent
    {
        public AudioClip sound;
    }
}
