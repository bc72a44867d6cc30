/*
 * Makes the sprite blink between two colours, switching every time seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaSign : DHInteractive
    {
        public Color color1;
        public Color color2;
        public bool firstColorActive;
        public float time = 1f;

        void Start()
        {
            GetComponent<SpriteRenderer>().color = color1;
            // With firstColorActive false, this first call sets color1 again, so the first visible
            // change to color2 comes after time seconds.
            ChangeColor();
        }


        void ChangeColor()
        {
            if (firstColorActive)
            {
                firstColorActive = false;
                GetComponent<SpriteRenderer>().color = color2;
            }
            else
            {
                firstColorActive = true;
                GetComponent<SpriteRenderer>().color = color1;
            }

            // Each call schedules the next one, so a single Start keeps the cycle going.
            Invoke("ChangeColor", time);
        }
    }
}
