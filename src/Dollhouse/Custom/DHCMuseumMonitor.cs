/*
 * Steps a monitor through sprite states, with a click sound on every press. startIndex is both the
 * next state to show and, at 0, the off marker; once on, the screen advances only every clickTimes
 * presses.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;
    using System.Collections.Generic;

    public class DHCMuseumMonitor : DHInteractive {

        public List<Sprite> monitorStates;
        public SpriteRenderer monitor;
        public int startIndex;
        public AudioClip clickSound;

        bool isOn;

        int numberClicked;
        int clickTimes = 3;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            DHSoundManager.Instance.Play(clickSound, 1, 0, false, true, transform);

            // With three states and clickTimes 3, press 1 shows state 0, press 4 state 1 and press
            // 7 state 2. Press 10 finds startIndex 3, hides the renderer and resets to 0, so press
            // 11 starts over.
            if (startIndex == 0)
            {
                monitor.enabled = true;
                monitor.sprite = monitorStates[startIndex];
                startIndex++;
            }
            else
            {
                numberClicked++;
                if (numberClicked >= clickTimes)
                {

                    if (startIndex < monitorStates.Count)
                    {
                        monitor.sprite = monitorStates[startIndex];
                        startIndex++;
                    }
                    else
                    {
                        startIndex = 0;
                        monitor.enabled = false;
                    }
                    numberClicked = 0;
                }

            }
        }

        private void Start()
        {

        }
    }
}
