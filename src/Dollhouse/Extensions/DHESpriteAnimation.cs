/*
 * Steps a SpriteRenderer through the sprites array, one frame every frameSpeed seconds, with
 * GoNext scheduling itself through Invoke. At either end of the array playback wraps around
 * (circularPlay) or reverses direction. It then keeps going if loop is set, or else stops on the
 * end frame. onEndAnim fires only when the forward end is passed.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHESpriteAnimation : DHMonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public Sprite[] sprites;
        public float frameSpeed = 0.1f;
        public bool loop;
        public bool circularPlay;
        public bool playFromStart;

        private int index;
        private bool isPlaying;
        private bool inverse;

        public bool IsPlaying { get { return isPlaying; } }

        public event Delegate onEndAnim;

        public void StopLooping()
        {
            // Away from the last frame, clearing loop makes playback stop at the next boundary.
            // When index is already the last frame, the step that reaches the boundary comes
            // sooner than the 2 * frameSpeed delay, so that boundary is still passed with looping
            // on.
            if (index != sprites.Length - 1)
            {
                loop = false;
            }
            else
            {
                StartCoroutine(StopLoop());
            }

        }

        public IEnumerator StopLoop()
        {
            yield return new WaitForSeconds(frameSpeed * 2);
            loop = false;
        }

        void Start()
        {
            if (playFromStart)
            {
                PlayAnimation();
            }
        }

        public void PlayAnimation()
        {
            isPlaying = true;
            // Only the first step is scheduled here; GoNext reschedules each step after it.
            Invoke("GoNext", frameSpeed);
        }

        public void StopAnimation()
        {
            isPlaying = false;
            // Cancelling the pending step keeps index and direction, so a later PlayAnimation
            // resumes from the same frame.
            CancelInvoke("GoNext");
        }

        public void ResetAnimation()
        {
            if (sprites != null && sprites.Length > 0)
            {
                // Only the displayed sprite is reset; index and direction are not changed.
                spriteRenderer.sprite = sprites[0];
            }
        }

        void GoNext()
        {
            if (isPlaying)
            {
                // index is the frame to show now, and it then moves one step. With 3 sprites going
                // forward, frames 0, 1 and 2 are shown, then index becomes 3 and the end branch
                // runs.
                spriteRenderer.sprite = sprites[index];
                if (!inverse)
                    index++;
                else
                    index--;

                // Ordinary steps reschedule here; at either boundary, the branches below decide
                // whether a next step is scheduled.
                if(index != sprites.Length && index != -1){
                    Invoke("GoNext", frameSpeed);
                }

                // Going backwards past frame 0, circular play wraps to the last frame, while
                // ping-pong turns forward again from frame 0.
                if (index == -1)
                {
                    if (circularPlay)
                    {
                        index = sprites.Length - 1;
                    }
                    else
                    {
                        inverse = !inverse;
                        index = 0;
                    }

                    if (loop)
                    {
                        Invoke("GoNext", frameSpeed);
                    }
                    else
                    {
                        // Without loop, the boundary frame is shown and isPlaying is cleared, so
                        // any late GoNext call does nothing.
                        spriteRenderer.sprite = sprites[index];
                        isPlaying = false;
                    }
                }

                if (index == sprites.Length)
                {

                    // The end event fires on every forward pass, including each loop.
                    if (onEndAnim != null)
                        onEndAnim(this);

                    if (circularPlay)
                    {
                        index = 0;
                    }
                    else
                    {
                        // Ping-pong with 3 sprites: index 3 becomes 2 and the direction flips to
                        // backwards.
                        inverse = !inverse;
                        index = sprites.Length - 1;
                    }

                    if (loop)
                    {
                        Invoke("GoNext", frameSpeed);
                    }
                    else
                    {
                        spriteRenderer.sprite = sprites[index];
                        isPlaying = false;
                    }
                }
            }
        }
    }
}
