/*
 * Declares an RComponent subclass that stores a 2D end point, a slide speed and a sound.
 */
using UnityEngine;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Custom.Hotel
{
    public class DHCSlide : RComponent
    {
        public Vector2 endPoint;
        public float slideSpeed;
        public AudioClip slideSound;
    }
}
