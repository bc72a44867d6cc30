/*
 * Runs a small screen that switches on at the first press and then steps through the screen
 * sprites. Each press pushes the automatic switch-off ten seconds further, so the screen goes dark
 * ten seconds after the last press.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaComputer : DHInteractive
    {
        public int counter;
        public Sprite[] screen;
        public SpriteRenderer sr;
        public bool computerIsOn;
        public int nr;

        /// <summary>
        /// Left empty so the base class's pointer-up handling does not run for this object.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            CancelInvoke("turnOffComputer");
            if (!computerIsOn)
            {
                sr.enabled = true;
                computerIsOn = true;
            }
            else
            {
                // The press that switches the screen on is not counted. With the screen on,
                // presses 2, 3 and 4 give counter 1, 2 and 3; the third of them shows the next
                // sprite, wrapping nr to 0 past the last one, and resets counter to 0.
                counter++;
                if (counter == 3)
                {
                    nr++;
                    if (nr >= screen.Length)
                    {
                        nr = 0;
                    }
                    sr.sprite = screen[nr];
                    if (counter > 2)
                    {
                        counter = 0;
                    }
                }

            }
            Invoke("turnOffComputer", 10f);
        }

        void Start()
        {
            // Replaces any inspector value with the first SpriteRenderer on this object or its
            // children.
            sr = GetComponentInChildren<SpriteRenderer>();
            counter = 0;
        }

        void turnOffComputer()
        {
            sr.enabled = false;
            computerIsOn = false;
        }
    }
}
