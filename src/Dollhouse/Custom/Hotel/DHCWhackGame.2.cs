/*
 * Declares an RComponent subclass for a whack game. It holds a current number, a hammer link,
 * arrays of hole animators, particle instantiators, hovering sockets and up flags, timing floats,
 * pop and hit sounds, and a minimum and maximum rotation.
 */
using UnityEngine;
using Dollhouse.Core;
using Daikon.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
    public class DHCWhackGame : RComponent
    {
        public int curNum;
        public RComponent rhammer;
        public Animator[] holes;
        public DHEInstantiateParticleSystem[] psInst;
        public DHHovering[] sockets;
        public float upTime;
        public float delay;
        public bool[] isUp;
        public AudioClip popSound;
        public AudioClip hitSound;
        public float minRot;
        public float maxRot;
    }
}
