/*
 * Animates a spray bottle that sprays while it hovers over a window. Entering a hover whose name
 * contains window starts YSpray, which tilts the handle to -12 degrees, emits 20 particles, plays
 * the spray sound and tilts the handle back, repeating while canSpray holds. Press, release and
 * hover exit all call NoSpray, which clears canSpray, unmirrors the sprite and kills the coroutine
 * by its tag. The sprite is mirrored on X for a windowleft hover when leftSide is true, or for any
 * other window hover when leftSide is false.
 */
using Dollhouse.Core;
using MovementEffects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEWindowCleaner : DHInteractive
    {
        public Transform handle;

        public AudioClip spraySound;
        public bool leftSide;

        ParticleSystem part;
        bool canSpray;

        float speed = 0.15f;

        void Start()
        {
            part = null;
            FillFromCildren(ref part);
        }

        IEnumerator<float> YSpray()
        {
            float count = 0;
            // canSpray is checked only between full press-and-return cycles.
            while (canSpray)
            {
                count = 0;
                while (count < 1)
                {
                    count += Mathf.Clamp(count + (Time.deltaTime * speed), 0, 1);
                    handle.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(0, -12, count));
                    yield return 0;
                }
                part.Emit(20);
                DHSoundManager.Instance.Play(spraySound);
                count = 0;
                while (count < 1)
                {
                    count += Mathf.Clamp(count + (Time.deltaTime * speed), 0, 1);
                    handle.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(-12, 0, count));
                    yield return 0;
                }
            }
        }

        void Spray(bool flip = false)
        {
            canSpray = true;
            if (flip)
            {
                GetObject<DHDraggableObject>().Sprites.SetMirror(DHSocketTag.FlipDirection.FlipX);
            }
            // The tag joins name and instance id, so each cleaner kills only its own coroutine.
            Timing.RunCoroutine(YSpray(), "spray" + name + GetInstanceID());
        }
        void NoSpray()
        {
            canSpray = false;
            GetObject<DHDraggableObject>().Sprites.SetMirror(DHSocketTag.FlipDirection.None);
            Timing.KillCoroutines("spray" + name + GetInstanceID());
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            NoSpray();
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            NoSpray();
        }
        protected override void OnOverHoverExit(object sender, DHHovering hover)
        {
            base.OnOverHoverExit(sender, hover);
            NoSpray();
        }
        protected override void OnOverHoverEnter(object sender, DHHovering hover)
        {
            base.OnOverHoverEnter(sender, hover);
            // windowleft is tested first because every name containing it also contains window.
            if (hover.name.ToLower().Contains("windowleft")) {
                if (leftSide) {
                    Spray(true);
                }
                else {
                    Spray();
                }
            }
            else if (hover.name.ToLower().Contains("window")) {
                if (!leftSide) {
                    Spray(true);
                }
                else {
                    Spray();
                }
            }
        }
    }
}
