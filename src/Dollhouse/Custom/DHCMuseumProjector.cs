/*
 * Toggles a slideshow on each press. Switching on hides the default object and steps through the
 * children of animationTransform every animSpeed seconds. It then either loops back to the first
 * child or stops after the last one when loop is false. Switching off stops the coroutine, hides
 * all children, rewinds curr and shows the default object again.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCMuseumProjector : DHInteractive
    {
        public Transform animationTransform;
        public Transform defaultTransform;
        public float animSpeed;
        public bool isPlaying = false;
        int curr = 0;
        public bool loop = true;
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            if (!isPlaying)
            {
                isPlaying = true;
                defaultTransform.gameObject.SetActive(false);
                StartCoroutine(StartAnimation());

            }
            else
            {
                StopAllCoroutines();
                isPlaying = false;
                SetAllFalse();
                curr = 0;
                defaultTransform.gameObject.SetActive(true);
            }
        }

        IEnumerator StartAnimation()
        {
            // Shows the child at curr, which is 0 on a fresh start because the off branch always
            // rewinds it.
            animationTransform.GetChild(curr).gameObject.SetActive(true);
            yield return new WaitForSeconds(animSpeed);
            while (isPlaying)
            {
                if (curr + 1 < animationTransform.childCount)
                {
                    animationTransform.GetChild(curr).gameObject.SetActive(false);
                    curr++;
                    animationTransform.GetChild(curr).gameObject.SetActive(true);
                }
                else
                {
                    // When loop is false, the last slide is hidden and the coroutine ends, but
                    // isPlaying stays true, so the next press takes the off branch and restores
                    // the default object.
                    animationTransform.GetChild(curr).gameObject.SetActive(false);
                    if (!loop)
                    {
                        yield break;
                    }
                    curr = 0;
                    animationTransform.GetChild(curr).gameObject.SetActive(true);
                }

                yield return new WaitForSeconds(animSpeed);
            }
        }

        private void SetAllFalse()
        {
            for (int i = 0; i < animationTransform.childCount; i++)
            {
                animationTransform.GetChild(i).gameObject.SetActive(false);
            }
        }

        void Start()
        {
            // Starts the sequence at startup if isPlaying was already set.
            if (isPlaying)
			{
				StartCoroutine(StartAnimation());
			}          
        }
    }
}
