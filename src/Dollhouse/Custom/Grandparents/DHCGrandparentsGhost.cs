/*
 * Ghost head that, on tap, shows a separate ghost animation with a looping laugh, then hides it
 * after disableTime seconds. A cooldown flag blocks further taps until EnableAnimator clears it
 * after cooldownSec seconds and returns the head to its idle ghostHead state. The laugh controller
 * is allocated once in Start.
 */
using Dollhouse.Core;
using HutongGames.PlayMaker.Actions;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsGhost : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (!this.cooldown)
            {
                // Dropping any pending call makes sure only the EnableAnimator scheduled below
                // ends this cooldown.
                base.CancelInvoke("EnableAnimator");
                base.GetComponent<Animator>().Play("Default");
                this.cooldown = true;
                // cooldownSec is a whole number of seconds, converted to float for Invoke.
                base.Invoke("EnableAnimator", this.cooldownSec);
                this.ghostAnim.SetActive(true);
                this.ghostAnim.GetComponent<Animator>().Play(this.animName);
                this.ghostLaughAc.Play();
                // The ghost and the laugh are stopped on their own timer, which runs independently
                // of the cooldown.
                base.Invoke("SetActiveFalse", this.disableTime);
            }
        }

        private void Start()
        {
            base.GetComponent<Animator>().Play("ghostHead");
            this.ghostLaughAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(this.ghostLaugh, false, false, null);
            this.ghostLaughAc.Loop = true;
        }

        private void EnableAnimator()
        {
            this.cooldown = false;
            base.GetComponent<Animator>().Play("ghostHead");
        }

        private void SetActiveFalse()
        {
            this.ghostAnim.SetActive(false);
            this.ghostLaughAc.Stop();
        }

        public string animName;

        public GameObject ghostAnim;

        public float disableTime;

        public AudioClip ghostLaugh;

        private bool cooldown;

        public int cooldownSec;

        private DHAudioController ghostLaughAc;
    }
}
