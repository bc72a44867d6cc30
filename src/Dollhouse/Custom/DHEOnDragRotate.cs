/*
 * Makes a draggable object swing back and forth while it is held over a socket whose tag is in
 * sockets, with an optional particle effect, a looping drag sound and snapping to the socket. The
 * DHInteractive pointer and socket callbacks drive it. Hovering over a listed socket starts a
 * chain of Rotate coroutines and snaps the position. Leaving that socket or releasing the pointer
 * stops the chain and restores the world rotation saved in lastRotation. isRotating is shared by
 * StartRotate and StopRotate so that only one chain runs at a time. Dragging starts the sound, and
 * a timed Invoke later stops it and turns snapping off until the next save.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Dollhouse.Core;
using System.Collections;

namespace Dollhouse.Custom
{
    public class DHEOnDragRotate : DHInteractive
    {
        [Header("Rotation")]
        public float startDelay;
        public float duration = 1;
        public int direction = 1;
        /// <summary>
        /// The full swing in degrees. The first swing from rest uses half of it, and 0 turns the
        /// swing off but leaves the particles and snapping working.
        /// </summary>
        public float angle = 0;
        public bool playOnPointerDown = true;
        public List<DHTagsDefinitions.SensitiveType> sockets;

        private float lastRotation;
        private bool isRotating;

        [Header("Particle System")]
        public Extensions.DHEInstantiateParticleSystem iPs;

        [Header("Sound")]
        public AudioClip sound;
        /// <summary>
        /// Seconds passed to Invoke after the sound starts. When they run out,
        /// InvokeStopSoundController stops the sound and turns snapping off.
        /// </summary>
        public float lengthInPercent = 1f;
        private DHAudioController soundController;

        /// <summary>
        /// snap is cleared by StopSnap and set again by RefreshSnap just before the next save.
        /// </summary>
        [Header("Snap")]
        public bool snap;
        private DHDraggableObject myDraggable;


        /// <summary>
        /// Creates a looping 3D sound controller, parents it to this object at its local origin and
        /// adds it to the sound manager's lockZToCamera list. Without a clip, soundController stays
        /// null and every sound call is skipped.
        /// </summary>
        IEnumerator Start()
        {
            myDraggable = GetComponent<DHDraggableObject>();
            if (null != sound)
            {
                soundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(sound, true);
                DHUtilities.SetParent(soundController, this);
                soundController.LocalPosition = Vector2.zero;
                ManagerSingleton<DHSoundManager>.Instance.lockZToCamera.Add(soundController);
                soundController.Loop = true;
                soundController.is3D = true;
            }
            yield return null;
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            if (playOnPointerDown)
            {
                PlayParticleSystem();
            }
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            base.OnPointerDrag(sender, position);
            // This runs on every drag update. PlaySoundController acts only when the sound is not
            // already playing, so the stop timer is rescheduled only on a fresh start.
            PlaySoundController();
        }

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            base.OnOverSocketHold(sender, socket);
            StartRotate(socket);
            StartSnap(socket);
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);
            StopRotate(socket);
        }

        private void InvokeStopSoundController()
        {
            StopSoundController();
            StopSnap();
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            StopSoundController();
            // CurrentSocketParent may be null here. In that case StopRotate stops whatever the
            // socket tags are.
            StopRotate(myDraggable.CurrentSocketParent);
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            base.OnPointerHold(sender, position);
        }

        private void PlayParticleSystem()
        {
            if (null != iPs)
            {
                iPs.ParticleSystem.Play();
            }
        }

        private void StopParticleSystem()
        {
            if (null != iPs && iPs.ParticleSystem.isPlaying)
            {
                iPs.ParticleSystem.Stop();
            }
        }

        private void PlaySoundController()
        {
            if (null != soundController && !soundController.IsPlaying)
            {
                soundController.Play();
                CancelInvoke("InvokeStopSoundController");
                Invoke("InvokeStopSoundController", lengthInPercent);
            }
        }

        private void StopSoundController()
        {
            if (null != soundController && soundController.IsPlaying)
            {
                soundController.Stop();
            }
        }

        private void StartRotate(DHSocket currentSocket)
        {
            print("0");
            if (sockets.Contains(currentSocket.socketTag))
            {
                print("1");
                if (iPs && !iPs.ParticleSystem.isPlaying)
                {
                    print("play");
                    iPs.ParticleSystem.Play();
                }
                // The isRotating check keeps repeated hold callbacks from starting a second chain.
                // Example with angle 30, duration 1 and direction 1: the first swing goes from the
                // socket tag's rotate value to 15 degrees past it in 0.5 s, and each later full
                // swing of 30 degrees is centred on that value.
                if (angle != 0 && !isRotating)
                {
                    isRotating = true;
                    lastRotation = WorldRotation;
                    StartCoroutine(Rotate(direction, duration * .5f, angle * .5f, myDraggable.CurrentSocketTag.rotate));
                }
            }
        }

        private void StopRotate(DHSocket currentSocket = null)
        {
            if (null == currentSocket || sockets.Contains(currentSocket.socketTag))
            {
                if (iPs && iPs.ParticleSystem.isPlaying)
                {
                    iPs.ParticleSystem.Stop();
                }
                if (isRotating)
                {
                    isRotating = false;
                    StopAllCoroutines();
                    WorldRotation = lastRotation;
                }
            }
        }

        /// <summary>
        /// Runs one swing after startDelay, then starts the next swing from the current z angle in
        /// the opposite direction, with the full duration and angle. Every swing waits startDelay
        /// first, and the chain runs until StopRotate calls StopAllCoroutines.
        /// </summary>
        private IEnumerator Rotate(int currentDirection, float currentDuration, float currentAngle, float initRotation = 0)
        {
            yield return new WaitForSeconds(startDelay);
            float endTime = Time.time + currentDuration;
            float startRotation = initRotation;
            // A negative x scale mirrors the object, so the sign of the swing is flipped to keep
            // the visible direction the same.
            float endRotation = transform.localScale.x > 0 ? initRotation + currentAngle * currentDirection : initRotation - currentAngle * currentDirection;

            while (Time.time < endTime)
            {
                // t runs from 1 down to 0, so LerpAngle moves from startRotation to endRotation
                // and takes the shortest way across the 0/360 wrap.
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Mathf.LerpAngle(endRotation, startRotation, (endTime - Time.time) / currentDuration));
                yield return null;
            }
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, endRotation);
            yield return null;
            StartCoroutine(Rotate(-currentDirection, duration, angle, transform.localEulerAngles.z));
        }

        private void StartSnap(DHSocket here)
        {
            if (snap && sockets.Contains(here.socketTag))
            {
                WorldPosition = here.WorldPosition + myDraggable.CurrentSocketTag.offset;
            }
        }

        private void StopSnap()
        {
            if (snap)
            {
                snap = false;
                DHSharing.Instance.onBeforeSave += HandleBeforeSave;
            }
        }

        private void RefreshSnap()
        {
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
            snap = true;
        }

        private void HandleBeforeSave()
        {
            RefreshSnap();
        }
    }
}
