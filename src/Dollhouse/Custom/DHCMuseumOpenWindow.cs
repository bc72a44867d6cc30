/*
 * Slides a window between a down and an up position when three buttons are toggled. Each button
 * flips its own flag; the window moves up once all three are on and moves down again as soon as
 * any of them is off. isDown records the current target, and each move is a 2-second interpolation
 * coroutine that replaces any move already running. Start subscribes the handlers and snaps the
 * window if a move was flagged as in progress; OnDestroy removes the subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCMuseumOpenWindow : DHMonoBehaviour
    {

        public bool hasBeenClick1;
        public DHClickableObject button1;
        public bool hasBeenClick2;
        public DHClickableObject button2;
        public bool hasBeenClick3;
        public DHClickableObject button3;
        public bool animationIsPlaying;
        public Transform UpPosition;
        public Transform downPosition;
        public GameObject window;
        /// <summary>
        /// True when the window is at downPosition or moving toward it.
        /// </summary>
        public bool isDown = true;
        // Use this for initialization
        void Start()
        {
            button1.OnPointerDown += HandleButton1;
            button2.OnPointerDown += HandleButton2;
            button3.OnPointerDown += HandleButton3;
            // No coroutine is running at Start, so a move flagged as in progress is finished by
            // placing the window straight at its target.
            if (animationIsPlaying)
            {
                if (isDown)
                {
                    window.transform.position = downPosition.position;
                }
                else
                {
                    window.transform.position = UpPosition.position;

                }
                animationIsPlaying = false;
            }
        }

        private void HandleButton1(object sender, Vector2 pos)
        {
            hasBeenClick1 = !hasBeenClick1;
            PlayAnimation();
        }

        private void HandleButton2(object sender, Vector2 pos)
        {
            hasBeenClick2 = !hasBeenClick2;
            PlayAnimation();
        }

        private void HandleButton3(object sender, Vector2 pos)
        {
            hasBeenClick3 = !hasBeenClick3;
            PlayAnimation();
        }

        private bool CheckIfAllOn()
        {
            return (hasBeenClick1 && hasBeenClick2 && hasBeenClick3);
        }

        private void PlayAnimation()
        {

            // Moves only when the all-on result disagrees with the window's state. For example,
            // turning on the third button while down sends it up, turning any button off while up
            // sends it down, and other clicks change nothing.
            if (!isDown && !CheckIfAllOn())
            {
                isDown = true;
			    // Stopping the running move first lets a reverse start from wherever the window
			    // currently is.
			    StopAllCoroutines();
                StartCoroutine(MovingAnimation());
            }
            else if (isDown && CheckIfAllOn())
            {
                isDown = false;
                StopAllCoroutines();
                StartCoroutine(MovingAnimation());
            }
        }

        IEnumerator MovingAnimation()
        {
            Vector3 currPosition = window.transform.position;
            float endTime = Time.time + 2;
            animationIsPlaying = true;
            Vector3 endPosition;
            if (isDown)
            {
                endPosition = downPosition.position;
            }
            else
            {
                endPosition = UpPosition.position;
            }
            while (Time.time < endTime)
            {
                // The factor is 1 minus remaining/2. For example, 0.5 s into the move, 1.5 s
                // remain, giving a factor of 0.25. The start point is the position when the move
                // began, so a reversal midway still takes 2 seconds.
                window.transform.position = Vector3.Lerp(currPosition, endPosition, 1 - (((endTime - Time.time) / 2)));
                yield return null;
            }
            // The last frame inside the loop has a factor below 1, so the window is snapped to the
            // exact end position.
            window.transform.position = endPosition;
            animationIsPlaying = false;
        }

        private void OnDestroy()
        {
            button1.OnPointerDown -= HandleButton1;
            button2.OnPointerDown -= HandleButton2;
            button3.OnPointerDown -= HandleButton3;
        }
    }
}
