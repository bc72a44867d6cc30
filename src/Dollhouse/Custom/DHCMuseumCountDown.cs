/*
 * Runs a countdown by showing the children of `animations` one at a time, with a sound for each
 * step and animSpeed seconds between steps. When the second-to-last child appears, it advances the
 * scroll list named "PlanetsScroll", fires the particle effect and plays the move-forward sound.
 * After the last step it restores the launch button's sprites, clears its isOn flag and calls its
 * StopEverything, which stops this countdown and hides it. The launch button starts the countdown
 * through StartAnimation and resets it through StopAnimation, so the two classes drive each other.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Custom;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCMuseumCountDown : DHMonoBehaviour
    {
        public AudioClip[] sounds;
        public AudioClip moveForwardsound;
        public RGameObject rButton;
        public Transform animations;
        public float animSpeed;
        bool isPlaying = false;
        /// <summary>
        /// Index of the child of `animations` that is currently shown; reset to 0 whenever the
        /// sequence stops or is forced to a state.
        /// </summary>
        int curr = 0;

        public RGameObject particle;

        public void StartAnimation()
        {
            StartCoroutine(PlayingAnimation());
        }

        /// <summary>
        /// Leaves every step hidden and curr rewound, so the next StartAnimation begins from the
        /// first child.
        /// </summary>
        public void StopAnimation()
        {
            StopAllCoroutines();
            DesactivateGameObjects();
            animations.GetChild(curr).gameObject.SetActive(false);
            curr = 0;
        }

        IEnumerator PlayingAnimation()
        {
            curr = 0;
            animations.GetChild(curr).gameObject.SetActive(true);

            // The first clip plays without a length check, so sounds must hold at least one clip;
            // later steps only play a clip if one exists for that index.
            ManagerSingleton<DHSoundManager>.Instance.Play(sounds[curr], 1, 0, false, true, transform);
            yield return new WaitForSeconds(animSpeed);
            // With 5 children, curr runs from 0 to 4, and each pass hides the previous child
            // before showing the next, so only one step is ever visible.
            while (curr + 1 < animations.childCount)
            {
                animations.GetChild(curr).gameObject.SetActive(false);
                curr++;
                if (curr < sounds.Length)
                {
                    ManagerSingleton<DHSoundManager>.Instance.Play(sounds[curr], 1, 0, false, true, transform);
                }
                animations.GetChild(curr).gameObject.SetActive(true);
                // True when the child just shown is the second-to-last. With 5 children that is
                // curr == 3, since 3 + 1 == 5 - 1.
                if (curr + 1 == animations.childCount - 1)
                {
                    // Searches all scroll lists and advances only the first one named
                    // "PlanetsScroll". If none has that name, the particle effect does not play
                    // either.
                    List<DHEScrollableObjectList> un = DHUtilities.FindAllComponentsOfType<DHEScrollableObjectList>();
                    foreach (DHEScrollableObjectList item in un)
                    {
                        if (item.name == "PlanetsScroll")
                        {
                            item.ShowNext(this, Vector2.zero);
                            particle.Target.GetComponent<ParticleSystem>().Play(true);
                            break;
                        }
                    }
                }
                if (curr + 1 == animations.childCount - 1)
                {
                    ManagerSingleton<DHSoundManager>.Instance.Play(moveForwardsound, 1, 0, false, true, transform.parent);
                }
                yield return new WaitForSeconds(animSpeed);
            }
            // Flips the enabled state of every sprite on the launch button, the same toggle the
            // button does when pressed, so its visual returns to the off look.
            foreach (SpriteRenderer item in rButton.Target.GetComponentsInChildren<SpriteRenderer>())
            {
                item.enabled = !item.enabled;
            }
            // Clearing isOn means the next press on the launch button is treated as switching on
            // again.
            rButton.Target.GetComponentInParent<DHCMuseumLaunchButton>().isOn = false;
            animations.GetChild(curr).gameObject.SetActive(false);
            rButton.Target.GetComponentInParent<DHCMuseumLaunchButton>().StopEverything();
            curr = 0;
            gameObject.SetActive(false);
        }

        private void DesactivateGameObjects()
        {
            for (int i = 0; i < animations.childCount; i++)
            {
                animations.GetChild(i).gameObject.SetActive(false);
            }
        }

        public void SetToFirstState()
        {
            StopAllCoroutines();

            DesactivateGameObjects();
            animations.GetChild(0).gameObject.SetActive(true);
            curr = 0;
        }

        /// <summary>
        /// Shows only the last child; curr is still set to 0, not to the last index.
        /// </summary>
        public void SetToEndState()
        {
            StopAllCoroutines();

            DesactivateGameObjects();
            animations.GetChild(animations.childCount - 1).gameObject.SetActive(true);
            curr = 0;
        }
    }
}
