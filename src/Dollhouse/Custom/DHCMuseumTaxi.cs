/*
 * Switches the taxi button between onButton and offButton on each press, on the first
 * SpriteRenderer found on this object or its children. OnPointerUp has an empty override, so no
 * base pointer-up handling runs.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;

    public class DHCMuseumTaxi : DHInteractive {

        bool isOn;
        public Sprite onButton;
        public Sprite offButton;



        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            isOn = !isOn;

            if (isOn)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = onButton;
            }
            else
            {
                GetComponentInChildren<SpriteRenderer>().sprite = offButton;

            }
        }
    }

}
