/*
 * Declares an RComponent subclass with floats for jump length, height and delay, plus a sound
 * played for the jump.
 */
using UnityEngine;


using Dollhouse.Core;

using Daikon.Core;



namespace Dollhouse.Extensions

{
    public class DHCJumpdeck : RComponent

    {

        public float jumpLenght;

        public float jumpHeight;

        public float jumpDelay;

        public AudioClip jumpSound;

    }

}
