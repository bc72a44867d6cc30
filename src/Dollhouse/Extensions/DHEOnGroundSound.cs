/*
 * Plays a positional sound on each 2D collision: ballInNet when the other object is on layer 18,
 * and ballHittingGround otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Dollhouse.Core;
using Delegate = Dollhouse.Core.DHMonoBehaviour.Delegate;

namespace Dollhouse.Extensions
{
    public class DHEOnGroundSound : DHInteractive
    {

        public AudioClip ballHittingGround;
        public AudioClip ballInNet;

        /// <summary>
        /// This empty override does not call base, so the base pointer handling is skipped for this
        /// object. The same holds for OnPointerDown.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }


        /// <summary>
        /// Fires on every collision entry, including repeated bounces.
        /// </summary>
        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.layer != 18)
                ManagerSingleton<DHSoundManager>.Instance.Play(ballHittingGround, 1.0f, 0.0f, false, true, transform);
            else
                ManagerSingleton<DHSoundManager>.Instance.Play(ballInNet, 1.0f, 0.0f, false, true, transform);

        }

        IEnumerator Start()
        {
            yield return null;
        }

        void OnDestroy()
        {
        }
    }
}
