/*
 * Plays the three main-menu title animations one after another at startup, and keeps the play
 * button inactive until the last one has started.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Dollhouse.Core
{
    public class RoomMainMenu : DHMonoBehaviour
    {

        public Animator[] titleAnimations;
        public DHClickableObject btnPlay;

        // Use this for initialization
        public IEnumerator Start()
        {
            btnPlay.Active = false;
            yield return new WaitForEndOfFrame();
            // Uses indices 0 to 2, so titleAnimations needs at least three animators; the button
            // turns on about 1 + 0.5 + 0.5 = 2 seconds after the first one starts.
            titleAnimations[0].Play("play");
            yield return new WaitForSeconds(1);
            titleAnimations[1].Play("play");
            yield return new WaitForSeconds(0.5f);
            titleAnimations[2].Play("play");
            yield return new WaitForSeconds(0.5f);
            btnPlay.Active = true;
        }
    }
}
