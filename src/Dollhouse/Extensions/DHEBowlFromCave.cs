/*
 * Makes a bowl drinkable by holding it against a mouth tag. Once the hover matches the mouth, a
 * single Drink coroutine shrinks growThis by 0.02 per frame until its x scale is no longer
 * positive. It replays the drinking sound every 10 frames, so a scale of 1 lasts about 50 frames.
 * Releasing the pointer or leaving the hover resets isOver and alreadyCalled and stops the
 * coroutine. Drinking can then resume later from the current scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Helpers;
using MovementEffects;

namespace Dollhouse.Extensions
{
    public class DHEBowlFromCave : DHInteractive
    {
        public DHHoverTag mouth;
        public Transform growThis;

        public bool alreadyCalled;

        public bool isOver;
        public AudioClip drinkingSound;
        private DHAudioController ac;

        protected override void OnOverHoverHold(object sender, DHHovering hover)
        {
            base.OnOverHoverHold(sender, hover);
            if (hover.hoverTag.name == mouth.hoverTag.name && isOver == false)
            {
                isOver = true;
            }

            // alreadyCalled keeps repeated hover-hold events from starting more than one
            // coroutine.
            if (isOver && !alreadyCalled)
            {
                alreadyCalled = true;
                StartCoroutine(Drink());
            }
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            alreadyCalled = false;
            isOver = false;
            StopAllCoroutines();
        }

        protected override void OnOverHoverExit(object sender, DHHovering hover)
        {
            base.OnOverHoverExit(sender, hover);
            alreadyCalled = false;
            isOver = false;
            StopAllCoroutines();
        }

        IEnumerator Drink()
        {
            int timer = 0;
            ac.Play();
            while (growThis.localScale.x > 0)
            {
                growThis.localScale -= new Vector3(0.02f,0.02f,0);
                timer++;
                if (timer % 10 == 0)
                    ac.Play();
                yield return null;
            }
            // Clearing both flags at the end lets a later hover start drinking again, which ends
            // at once if growThis is already shrunk.
            isOver = false;
            alreadyCalled = false;
        }


        void Start()
        {
                // Allocates the controller played by Drink; Drink relies on ac, so Start must run
                // before any hover.
                ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(drinkingSound, true, true, this.transform);
                ac.LockZToCamera = true;
        }
    }

}
