/*
 * Each press moves the lever between its Open and Close animations and plays the curtains' Open
 * animation, then closes the curtains 2 s later. Presses are ignored until CanPlay runs at 3 s,
 * one second after the curtains were told to close.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaPullTheLever : DHInteractive
    {
        public Animator curtains;
        Animator anim;
        bool canPlay;
        /// <summary>
        /// Tracks where the lever is. It starts false, so the first press plays Open.
        /// </summary>
        bool isDown;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (canPlay == true)
            {
                canPlay = false;
                if (isDown == true)
                {
                    isDown = false;
                    anim.Play("Close");
                }
                else if (isDown == false)
                {
                    isDown = true;
                    anim.Play("Open");
                }
                curtains.Play("Open");
                Invoke("CloseAnim", 2f);
                Invoke("CanPlay", 3f);
            }
        }

        void Start()
        {
            canPlay = true;

            anim = GetComponent<Animator>();
        }

        private void CloseAnim()
        {
            curtains.Play("Close");
        }

        private void CanPlay()
        {
            canPlay = true;
        }

    }
}
