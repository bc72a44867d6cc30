/*
 * Changes the screen sprite only on every third press. It cycles through the screens in order and
 * wraps back to the first after the last.
 */
using DG.Tweening;
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Custom
{
    public class DHCPreschoolComputerScreen : DHInteractive
    {
        public Sprite[] screens;
        int count = 0;
        int index = 0;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            // For example, presses 1 and 2 raise count to 1 and 2, press 3 shows screens[0] and
            // resets count, and press 6 shows screens[1]. The screens array must not be empty.
            if (count == 2)
            {
                count = 0;
                GetComponentInChildren<SpriteRenderer>().sprite = screens[index];
                index++;
                if (index == screens.Length)
                {
                    index = 0;
                }
            }
            else
            {
                count++;
            }
        }

        void Start()
        {

        }
    }
}
