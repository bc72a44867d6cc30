/*
 * Opens a safe after clickNr presses and closes it on a later press, playing Open or Close and
 * disabling the door collider while the safe is open.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaSafe : DHInteractive
    {
        public int clickNr;
        public Animator anim;
        public BoxCollider2D doorBoxCollider;
        public AudioClip openSound, closeSound;

        int currentClicks;
        public bool isOpen;

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            // With clickNr 3, currentClicks starts at 1. Presses one and two raise it to 2 and 3,
            // the third press opens the safe and leaves it at 1, and the fourth closes it. With
            // clickNr 1, the open safe ignores the next press, because currentClicks 1 matches
            // clickNr, and closes on the one after.
            if (clickNr == currentClicks)
            {
                if (!isOpen)
                {
                    isOpen = true;
                    anim.Play("Open");
                    if (openSound != null)
                    {
                        DHSoundManager.Instance.Play(openSound);
                    }
                    doorBoxCollider.enabled = false;
                    currentClicks = 0;
                }
            }
            else if (isOpen)
            {
                isOpen = false;
                anim.Play("Close");
                if (closeSound != null)
                {
                    DHSoundManager.Instance.Play(closeSound);
                }
                doorBoxCollider.enabled = true;
                currentClicks = 0;
            }


            currentClicks++;
        }

        void Start()
        {
            currentClicks = 1;

        }


    }
}
