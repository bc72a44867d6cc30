/*
 * Plays a frame animation by showing one GameObject from objects at a time, stepping every
 * frameSpeed seconds by invoking GoNext. At either end it wraps around when circularPlay is set
 * and reverses direction otherwise. It continues when loop is set and stops on the boundary frame
 * when it is not. Play, stop and reset are forwarded to the twins' targets with doTwins false, so
 * forwarded calls are not passed back.
 */
using UnityEngine;
using System;
using Dollhouse.Core;
using Delegate = Dollhouse.Core.DHMonoBehaviour.Delegate;

namespace Dollhouse.Extensions
{
    public class DHEObjectAnimation : DHMonoBehaviour
    {
        public GameObject[] objects;
        public bool loop;
        public float frameSpeed = .1f;
        public bool circularPlay;
        public bool activeFirst = true;
        public bool playFromStart;
        [TargetType (typeof (DHEClickObjectAnimation))]
        public RComponent[] twins;
        /// <summary>
        /// The next frame to show. PlayAnimation and ResetAnimation leave index and inverse
        /// unchanged, so playback resumes from the stored index.
        /// </summary>
        private int index;
        private bool isPlaying;
        private bool inverse;

        /// <summary>
        /// Raised only when stepping forward past the last frame, not when a reverse pass reaches
        /// the start.
        /// </summary>
        public event Delegate   onEndAnim;

        public bool IsPlaying {
            get { return isPlaying; }
        }

        public void Start ()
        {
            if (activeFirst)
                ActivateAt (0);

            if (playFromStart)
                PlayAnimation ();
        }

        public void PlayAnimation (bool doTwins = true)
        {
            // Cancels any pending GoNext first so that two timer chains never run at once.
            StopAnimation (false);
            isPlaying = true;
            Invoke ("GoNext", frameSpeed);

            if (doTwins && twins != null) {
                for (int i = 0; i < twins.Length; i++) {
                    if (twins [i].IsAssigned ())
                        twins [i].GetTarget<DHEClickObjectAnimation> ().PlayAnimation (false);
                }
            }
        }

        public void StopAnimation (bool doTwins = true)
        {
            isPlaying = false;
            CancelInvoke ("GoNext");

            if (doTwins && twins != null) {
                for (int i = 0; i < twins.Length; i++) {
                    if (twins [i].IsAssigned ())
                        twins [i].GetTarget<DHEClickObjectAnimation> ().StopAnimation (false);
                }
            }
        }

        public void ResetAnimation (bool doTwins = true)
        {
            ActivateAt (0);

            if (doTwins && twins != null) {
                for (int i = 0; i < twins.Length; i++) {
                    if (twins [i].IsAssigned ())
                        twins [i].GetTarget<DHEClickObjectAnimation> ().ResetAnimation (false);
                }
            }
        }

        private void ActivateAt (int index)
        {
            for (int i = 0; i < objects.Length; i++)
                objects [i].SetActive (false);

            // Every frame is hidden first, so an out-of-range index such as -1 leaves all of them
            // hidden.
            if (index >= 0 && index < objects.Length)
                objects [index].SetActive (true);
        }

        private void GoNext ()
        {
            if (isPlaying) {                
                ActivateAt (index);
                if (!inverse)
                    index++;
                else
                    index--;

                // The next step is scheduled only inside the range. At either end, the branches
                // below decide whether to continue.
                if (index != objects.Length && index != -1)
                    Invoke ("GoNext", frameSpeed);

                if (index == -1) {
                    if (circularPlay)            
                        index = objects.Length - 1;
                    else {
                        inverse = !inverse;
                        index = 0;
                    }
                    if (loop)
                        Invoke ("GoNext", frameSpeed);
                    else {
                        ActivateAt (index);
                        isPlaying = false; 
                    }
                }
                // Trace with 3 frames and no circularPlay: frames 0, 1 and 2 are shown, index
                // reaches 3, the direction flips and index becomes 2, so frame 2 shows again
                // before 1 and 0. Without loop, it stops on frame 2. With circularPlay and no
                // loop, it stops on frame 0.
                if (index == objects.Length) {
                    if (onEndAnim != null)
                        onEndAnim (this);
                    if (circularPlay)
                        index = 0;
                    else {
                        inverse = !inverse;
                        index = objects.Length - 1;
                    }
                    if (loop)
                        Invoke ("GoNext", frameSpeed);
                    else {
                        ActivateAt (index);
                        isPlaying = false;
                    }
                }
            }
        }
    }
}
