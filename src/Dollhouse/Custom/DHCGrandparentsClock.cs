/*
 * Toggles a clock between two animator states on each tap, with a looping ring sound that plays
 * only while it is on. The sound controller is allocated once in Start, so taps rely on Start
 * having run first.
 */
using Dollhouse.Core;
using HutongGames.PlayMaker.Actions;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCGrandparentsClock : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            // Each press flips the state, and the new value picks which animation plays and
            // whether the ring starts or stops.
            this.isOn = !this.isOn;
            if (this.isOn)
            {
                base.GetComponent<Animator>().Play(this.animationOn);
                this.ringAc.Play();
            }
            else
            {
                base.GetComponent<Animator>().Play(this.animationOff);
                this.ringAc.Stop();
            }
        }

        private IEnumerator Start()
        {
            this.ringAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(this.ring, false, false, null);
            this.ringAc.Loop = true;
            yield return null;
            yield break;
        }

        private void OnDestroy()
        {
        }

        public AudioClip ring;

        public string animationOn;

        public string animationOff;

        private bool isOn;

        private DHAudioController ringAc;
    }
}
