/*
 * Pendulum that swings for a random time, then stops and waits for a tap to swing again. Start
 * schedules the first stop, and every restart schedules the next one with a fresh random duration.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker.Actions;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCGrandparentsPendulum : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (this.isBroken)
            {
                this.isBroken = false;
                base.GetComponent<Animator>().Play(this.animName);
                // Random.Range with floats can return either bound, so a swing lasts from
                // minimTime to maximTime seconds inclusive.
                base.Invoke("StopAnimation", UnityEngine.Random.Range(this.minimTime, this.maximTime));
            }
        }

        private void Start()
        {
            base.Invoke("StopAnimation", UnityEngine.Random.Range(this.minimTime, this.maximTime));
        }

        private void StopAnimation()
        {
            base.GetComponent<Animator>().Play("Default");
            // Only this stopped state lets a tap through; taps during a swing do nothing.
            this.isBroken = true;
        }

        public string animName;

        public float minimTime;

        public float maximTime;

        private bool isBroken;
    }
}
