/*
 * Each press flips isOn and shows or hides the first SpriteRenderer found on this object or its
 * children to match.
 */
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaLightSwitch : DHInteractive
    {
        /// <summary>
        /// Only a press updates the sprite; setting isOn anywhere else leaves the sprite as it was.
        /// </summary>
        public bool isOn;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            if (isOn == true)
            {
                isOn = false;
                GetComponentInChildren<SpriteRenderer>().enabled = false;
            }
            else
            {
                isOn = true;
                GetComponentInChildren<SpriteRenderer>().enabled = true;
            }
        }

        void Start()
        {
        }

    }
}
