/*
 * Runs a whack-a-mole game with a set of animated holes and a draggable hammer. Pressing the
 * hammer resets every hole and pops one at random. That hole stays up for upTime seconds, then
 * goes down, and another pops after delay; GoUp and GoDown keep the cycle going by scheduling each
 * other with Invoke. Holding the hammer over a hover target that maps to the raised hole snaps the
 * hammer beside it, stops the timers and plays a two-phase swing. The hit particles and sound then
 * play and the cycle resumes. Releasing the hammer resets all holes and cancels the timers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using System;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCWhackGame : DHMonoBehaviour
    {
        [TargetType(typeof(DHDraggableObject))]
        public RComponent rhammer;
        public Animator[] holes;
        public DHEInstantiateParticleSystem[] psInst;
        public DHHovering[] sockets;
        /// <summary>
        /// Start replaces this with a fresh array sized to holes, so any values set in the
        /// inspector are thrown away.
        /// </summary>
        public bool[] isUp;
        public AudioClip popSound;
        public AudioClip hitSound;
        ParticleSystem[] particles;
        public int curNum { get; set; }
        public float upTime = 5;
        public float delay = 1.5f;
        public float minRot = -10;
        public float maxRot = 20;
        bool canHit;
        DHDraggableObject hammer;

        Dictionary<string, int> socketList;

        IEnumerator Start()
        {
            particles = new ParticleSystem[psInst.Length];
            yield return new WaitForEndOfFrame();
            // The loop runs over psInst but also indexes holes, so holes needs at least as many
            // entries as psInst.
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = psInst[i].ParticleSystem;
                holes[i].Play("down");
                holes[i].gameObject.GetComponentInChildren<SpriteRenderer>().sprite = null;
            }
            // Maps hover-target names to hole indices. Only these four names can score, so only
            // holes 0 to 3 can be hit.
            socketList = new Dictionary<string, int>();
            socketList.Add("target1", 0);
            socketList.Add("target2", 1);
            socketList.Add("target3", 2);
            socketList.Add("target4", 3);
            isUp = new bool[holes.Length];
            DHSharing.Instance.onBeforeSave += this.BeforeSave;
            while (!rhammer.IsAssigned())
                yield return null;
            hammer = rhammer.GetTarget<DHDraggableObject>();
            if (hammer != null)
            {
                if (hammer.DoNotHaveASocketParent() && hammer.CurrentPlacementParent == null)
                    hammer.Physics.Kinematic = false;

                hammer.OnPointerUp += this.HandleUp;
                hammer.OnPointerDown += this.HandleDown;
                hammer.OnOverHoverHold += this.HandleHold;
                hammer.OnOverHoverEnter += this.HandleEnter;
                hammer.OnOverHoverExit += this.HandleExit;
            }
        }

        void BeforeSave()
        {
        }
        void OnDestroy()
        {
            // Pending invokes, the save callback and the hammer handlers are all removed when this
            // component is destroyed.
            CancelInvoke("GoUp");
            CancelInvoke("GoDown");
            DHSharing.Instance.onBeforeSave -= this.BeforeSave;
            if (hammer != null)
            {
                hammer.OnPointerUp -= this.HandleUp;
                hammer.OnPointerDown -= this.HandleDown;
                hammer.OnOverHoverHold -= this.HandleHold;
                hammer.OnOverHoverEnter -= this.HandleEnter;
                hammer.OnOverHoverExit -= this.HandleExit;
            }
        }

        void HandleUp(object sender, Vector2 position)
        {
            ResetAll();
        }
        void HandleDown(object sender, Vector2 position)
        {
            ResetAll();
            GoUp();
        }
        void HandleEnter(object sender, DHHovering socket)
        {
            canHit = true;
        }
        void HandleExit(object sender, DHHovering socket)
        {
            StopCoroutine("YHit");
            StartCoroutine(YReset());
        }

        void HandleHold(object sender, DHHovering socket)
        {
            // canHit blocks a second hit during a swing, ContainsKey skips targets that are not in
            // the map, and isUp requires the mapped hole to be raised.
            if (canHit && socketList.ContainsKey(socket.name) && isUp[socketList[socket.name]])
            {
                hammer.WorldPosition = socket.WorldPosition + new Vector2(0.7f,0);
                canHit = false;
                // Hit cancels any pending GoUp or GoDown, so the raised hole is not lowered or
                // replaced in the middle of the swing.
                Hit();
                StartCoroutine(YHit(socketList[socket.name]));
            }
        }
        public void PlayParticle(int i)
        {
            particles[i].Play();
        }
        public void GoDown()
        {
            // Lowers the hole that the latest GoUp recorded in curNum, and schedules the next pop
            // after delay seconds.
            isUp[curNum] = false;
            holes[curNum].Play("down");
            Invoke("GoUp", delay);
        }

        /// <summary>
        /// Raises the hammer to maxRot, then strikes down to minRot, each phase taking about a
        /// seventh of a second. Only then do the particles for hole i, the sound and GoDown play,
        /// and canHit is restored last.
        /// </summary>
        IEnumerator YHit(int i)
        {
            float count = 0;
            float startRot = hammer.Sprites.LocalRotation;
            float endRot = maxRot;
            while (count < 1)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 7, 0, 1);
                hammer.Sprites.LocalRotation = Mathf.LerpAngle(startRot, endRot, count);
                yield return null;
            }
            startRot = hammer.Sprites.LocalRotation;
            endRot = minRot;
            count = 0;
            while (count < 1)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 7, 0, 1);
                hammer.Sprites.LocalRotation = Mathf.LerpAngle(startRot, endRot, count);
                yield return null;
            }
            PlayParticle(i);
            if(hitSound != null)
                Dollhouse.Core.ManagerSingleton<DHSoundManager>.Instance.Play(hitSound);
            GoDown();
            canHit = true;
        }

        IEnumerator YReset()
        {
            float count = 0;
            float startRot = hammer.Sprites.LocalRotation;
            float endRot = hammer.draggableRotation;
            while (count < 1)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 7, 0, 1);
                hammer.Sprites.LocalRotation = Mathf.LerpAngle(startRot, endRot, count);
                yield return null;
            }
        }


        public void GoUp()
        {
            // All flags are cleared first, so only one hole is up at a time.
            for (int i = 0; i < holes.Length; i++)
                isUp[i] = false;
            // The int range leaves out the upper bound, so any index from 0 to length minus 1 can
            // be picked, including the previous hole.
            curNum = UnityEngine.Random.Range(0, isUp.Length);
            isUp[curNum] = true;
            holes[curNum].Play("up");
            if(popSound != null)
                Dollhouse.Core.ManagerSingleton<DHSoundManager>.Instance.Play(popSound);
            // The cycle continues until Hit, ResetAll or OnDestroy cancels these invokes by name.
            Invoke("GoDown", upTime);
        }
        public void Hit()
        {
            CancelInvoke("GoUp");
            CancelInvoke("GoDown");
        }
        public void ResetAll()
        {
            // Every hole returns to its Default state and its flag is cleared. No hole pops again
            // until GoUp runs, which happens in HandleDown.
            curNum = 0;
            for (int i = 0; i < holes.Length; i++)
            {
                CancelInvoke("GoUp");
                CancelInvoke("GoDown");
                holes[i].Play("Default");
                isUp[i] = false;
            }
        }
    }
}
