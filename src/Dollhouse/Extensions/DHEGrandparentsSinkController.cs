/*
 * Runs a sink's water: clicks on one or two tap objects toggle the child particle systems, a
 * looping water sound and, when scaleThis is set, the growth of a water surface. Filling grows
 * scaleThis by speed each frame until it reaches full size, then raises onFull. Stopping waits
 * `time` seconds and then shrinks it at twice that rate, raising onEmptyingTub when its y scale
 * drops under 0.5. With one tap, isPlaying holds the running state. With two, left and right each
 * track one tap, and water runs while either is on.
 */
using Dollhouse.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEGrandparentsSinkController : DHMonoBehaviour
    {
        public DHEInstantiateParticleSystem psInst;
        ParticleSystem ps;
        public bool handleSprite = true;

        public event Delegate onFull;
        public event Delegate onEmptyingTub;

        public AudioClip waterloopSound;

        [Header("Water scaling")]
        public Transform scaleThis;
        [Header("Filling Speed")]
        public Vector3 speed;
        [Header("Decreasing time")]
        public float time;

        [Header("For one button")]
        public DHClickableObject co1;

        [Header("For two button sinks")]
        public DHClickableObject co2;

        bool left, right;
        /// <summary>
        /// Set once the y scale passes 0.5 while filling, and cleared, with onEmptyingTub raised,
        /// when draining takes it back under 0.5.
        /// </summary>
        public bool itsWater { get; set; }

        DHAudioController aud;

        public bool isPlaying;
        void Start()
        {
            if (psInst != null) {
                ps = psInst.ParticleSystem;
            } else {
                ps = null;
            }
            
            if (co1 != null)
            {
                co1.OnPointerDown += HandleDown;
            }
            if (co2 != null)
            {
                co2.OnPointerDown += HandleDown;
            }
            // When isPlaying is set in the inspector, the sound and particles start at load, but
            // filling only begins after a click.
            if (isPlaying)
            {
                PlaySound();
                SetParticle(true);
            }
        }

        private void OnDestroy()
        {
            if (co1 != null)
            {
                co1.OnPointerDown -= HandleDown;
            }
            if (co2 != null)
            {
                co2.OnPointerDown -= HandleDown;
            }
        }

        void StopSound()
        {
            if (waterloopSound == null)
            {
                return;
            }
            if (aud != null)
            {
                aud.Stop();
            }
        }

        void PlaySound()
        {
            if (waterloopSound == null)
            {
                return;
            }
            // Stopping first makes a repeat call restart the loop rather than layer it. On the
            // very first call aud is still null, so the stop does nothing and the controller is
            // obtained from DHSoundManager and kept for later calls.
            StopSound();
            if (aud != null)
            {
                aud.Play();
            }
            else
            {
                aud = ManagerSingleton<DHSoundManager>.Instance.Play(waterloopSound, 1f, 0f, true, true, transform, false, false, 1f);
            }
        }

        // iterates through all particle systems
        void SetParticle(bool isPlaying = false)
        {
            if (ps == null)
            {
                return;
            }
            foreach (var ps in ps.GetComponentsInChildren<ParticleSystem>())
            {
                if (isPlaying)
                {
                    ps.Play();
                }
                else
                {
                    ps.Stop();
                }
            }
        }

        void HandleDown(object sender, Vector2 position)
        {
            if (co1 != null && co2 != null)
            {
                // Any sender other than co1 counts as the right tap.
                if (co1 == (DHClickableObject)sender)
                {
                    left = !left;
                }
                else
                {
                    right = !right;
                }
                if (left || right)
                {
                    SetParticle(true);
                    PlaySound();
                    if (scaleThis != null)
                    {
                        StartFilling();
                    }
                }
                else if (!left && !right)
                {
                    StopSound();
                    SetParticle();
                    if (scaleThis != null)
                    {
                        StopFilling();
                    }
                }
            }
            else if (co1 != null && co2 == null)
            {
                isPlaying = !isPlaying;
                if (isPlaying)
                {
                    SetParticle(true);
                    PlaySound();
                    if (scaleThis != null)
                    {
                        StartFilling();
                    }
                }
                else
                {
                    SetParticle();
                    StopSound();
                    if (scaleThis != null)
                    {
                        StopFilling();
                    }
                }
            }

            if (handleSprite)
            {
                // Each click flips the visibility of every sprite under the clicked tap, so its
                // sprites swap with every press.
                foreach (var spr in ((DHClickableObject)sender).GetComponentsInChildren<SpriteRenderer>())
                {
                    spr.enabled = !spr.enabled;
                }
            }
            
        }

        // start filling 
        IEnumerator Filling()
        {
            // The loop ends as soon as either x or y reaches 1; with speed (0.01, 0.01, 0) from
            // zero scale it runs 100 frames and sets itsWater on frame 51.
            while (scaleThis.localScale.x < 1f && scaleThis.localScale.y < 1f)
            {
                scaleThis.localScale += speed;
                if (scaleThis.localScale.y > 0.5f)
                {
                    itsWater = true;
                }
                yield return null;
            }
            if (onFull != null)
                onFull(this);
        }

        public void StartFilling()
        {
            // Cancelling the scheduled drain and any running coroutine lets a tap reopened within
            // `time` seconds keep filling from the current level.
            CancelInvoke("StartDecreasing");
            StopAllCoroutines();
            StartCoroutine(Filling());
        }

        public void StopFilling()
        {
            // This also halts a drain already in progress, so Filling and Decreasing never run
            // together.
            StopAllCoroutines();
            Invoke("StartDecreasing", time);
        }

        public void StartDecreasing()
        {
            StartCoroutine(Decreasing());
        }

        IEnumerator Decreasing()
        {
            while (scaleThis.localScale.x > 0 && scaleThis.localScale.y > 0)
            {
                // Draining uses twice the filling step, so in the example a full level falls to
                // zero in about 50 frames; the loop ends once x or y is no longer positive.
                scaleThis.localScale -= 2*speed;
                if (itsWater && scaleThis.localScale.y < 0.5f)
                {
                    itsWater = false;
                    if (onEmptyingTub != null)
                        onEmptyingTub(this);
                }
                yield return null;
            }
        }
    }
}
