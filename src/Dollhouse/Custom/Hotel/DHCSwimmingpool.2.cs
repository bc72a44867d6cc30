/*
 * Declares an RComponent subclass that holds a splash audio clip, a splash GameObject and the
 * renderer of a water sprite.
 */
using UnityEngine;
using Dollhouse.Extensions;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCSwimmingpool : RComponent
	{
        public AudioClip splashSound;
        public GameObject splashParticle;
        public SpriteRenderer waterSprite;
    }
}
