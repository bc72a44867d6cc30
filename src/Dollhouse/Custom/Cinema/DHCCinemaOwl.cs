/*
 * A press plays the owl animation, the wing sound and one of two call sounds chosen at random,
 * then returns to Default after 2.2 s. canPlay makes the owl ignore presses in the meantime.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaOwl : DHInteractive
    {
        Animator anim;
        bool canPlay;

        public AudioClip onClick1;
        public AudioClip wingsClapping;
        public AudioClip onClick2;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (canPlay == true)
            {
                canPlay = false;
                anim.Play("Owl");
                if (wingsClapping != null) DHSoundManager.Instance.Play(wingsClapping);
                // Random.Range with int bounds excludes the upper bound, so clip is 0 or 1 with
                // equal chance.
                int clip = Random.Range(0, 2);
                if (clip == 0)
                {
                    if (onClick1 != null) DHSoundManager.Instance.Play(onClick1);
                }
                else
                {
                    if (onClick2 != null) DHSoundManager.Instance.Play(onClick2);
                }
                Invoke("StopAnim", 2.2f);
            }
        }

        void Start()
        {
            canPlay = true;

            anim = GetComponent<Animator>();
        }

        private void StopAnim()
        {
            // Resets the animation and allows presses again in the same step.
            anim.Play("Default");
            canPlay = true;
        }
    }

}
