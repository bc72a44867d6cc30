/*
 * Steps a screen sprite through the screens array, moving one step after every numClick pointer
 * releases on keyboard. It wraps back to the first sprite after the last one.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using Dollhouse.Custom;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCComputer : DHMonoBehaviour
    {
        public DHClickableObject keyboard;
        [Range(1, 5)]
        public int numClick = 1;
        public SpriteRenderer screen;
        public Sprite[] screens;
        int clickNum;
        public int curScreen { get; set; }

        void Start()
        {
            SetScreen();
            keyboard.OnPointerUp += this.HandleClick;
        }

        void SetScreen()
        {
            screen.sprite = screens[curScreen];
        }

        void NextScreen()
        {
            // Example: with 3 screens, curScreen 2 becomes 3 % 3 = 0.
            curScreen = (curScreen + 1) % screens.Length;
            SetScreen();
        }

        void HandleClick(object sender, Vector2 position)
        {
            // The pre-increment counts this click. With numClick set to 2, every second release
            // moves to the next screen and resets the count.
            if (++clickNum == numClick)
            {
                NextScreen();
                clickNum = 0;
            }
        }
    }
}
