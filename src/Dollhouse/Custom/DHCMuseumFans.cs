/*
 * Click toggle that turns a list of fans, one at a time, between their begin and end rotations.
 * Each click flips isOpen and starts the matching coroutine. The coroutine disables the
 * BoxCollider2D for its whole run, so no second click can start an overlapping animation, and
 * enables it again at the end. isPlaying and isOpen are public, and Start uses them to snap the
 * fans to a finished pose.
 */
using Dollhouse.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCMuseumFans : DHInteractive
    {
        /// <summary>
        /// For each fan: the transform to rotate, plus two transforms whose local Euler angles
        /// serve as the begin and end poses.
        /// </summary>
        [System.Serializable]
        public class FanWithEndBeginPosition
        {
            public Transform endTransform;
            public Transform beginTransform;
            public Transform fanTransform;
        }

        public List<FanWithEndBeginPosition> fanList;

        public bool isPlaying;
        public bool isOpen;

        public AudioClip fanSound;

        public int curr;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);

            // Flipped before the choice, so the first click (isOpen false) sends the fans toward
            // their end rotations.
            isOpen = !isOpen;
            if (isOpen)
            {
                StartCoroutine(YRotateBack());
            }
            else
            {
                StartCoroutine(YRotateFront());
            }
        }

        void Start()
        {
            // If isPlaying is already set when Start runs, each fan is placed straight at the pose
            // that isOpen names instead of being left mid-turn.
            if (isPlaying)
            {
                StopAllCoroutines();
                if (!isOpen)
                {
                    foreach (FanWithEndBeginPosition fwebp in fanList)
                    {
                        fwebp.fanTransform.localEulerAngles = fwebp.beginTransform.localEulerAngles;
                    }
                }
                else
                {
                    foreach (FanWithEndBeginPosition fwebp in fanList)
                    {
                        fwebp.fanTransform.localEulerAngles = fwebp.endTransform.localEulerAngles;
                    }
                }
            }
            isPlaying = false;
            // Makes sure clicks are accepted from the start, even if the collider was left
            // disabled.
            GetComponent<BoxCollider2D>().enabled = true;
        }

        /// <summary>
        /// Rotates every fan, one after another, to its end rotation
        /// </summary>
        /// <returns></returns>
        private IEnumerator YRotateBack()
        {
            print("RotateBack");
            GetComponent<BoxCollider2D>().enabled = false;
            DHSoundManager.Instance.Play(fanSound, 1f, 0f, false, true, transform, false, false, 1f);
            isPlaying = true;
            print(fanList.Count);
            // Fans turn one after another, each over one second, so the whole animation takes
            // about fanList.Count seconds.
            foreach (FanWithEndBeginPosition fwebp in fanList)
            {
                float endTime = Time.time + 1.0f;
                Vector3 currentRot = fwebp.fanTransform.localEulerAngles;
                while (endTime > Time.time)
                {
                    // t runs from 0 toward 1 as the remaining time shrinks; e.g. 0.25 s into a
                    // turn it is 0.25, a quarter of the way from the starting angles.
                    fwebp.fanTransform.localEulerAngles = Vector3.Lerp(currentRot, fwebp.endTransform.localEulerAngles, 1 - (endTime - Time.time) / 1.0f);
                    yield return null;
                }
            }

            GetComponent<BoxCollider2D>().enabled = true;
            isPlaying = false;
        }

        /// <summary>
        /// fans come back to their original position
        /// </summary>
        /// <returns></returns>
        private IEnumerator YRotateFront()
        {
            print("RotateFront");
            GetComponent<BoxCollider2D>().enabled = false;
            isPlaying = true;
            DHSoundManager.Instance.Play(fanSound, 1f, 0f, false, true, transform, false, false, 1f);
            // Same timing as YRotateBack, but each fan turns toward its begin rotation.
            foreach (FanWithEndBeginPosition fwebp in fanList)
            {
                float endTime = Time.time + 1.0f;
                Vector3 currentRot = fwebp.fanTransform.localEulerAngles;
                while (endTime > Time.time)
                {
                    fwebp.fanTransform.localEulerAngles = Vector3.Lerp(currentRot, fwebp.beginTransform.localEulerAngles, 1 - (endTime - Time.time) / 1.0f);
                    yield return null;
                }
            }

            GetComponent<BoxCollider2D>().enabled = true;
            isPlaying = false;
        }
    }

}
