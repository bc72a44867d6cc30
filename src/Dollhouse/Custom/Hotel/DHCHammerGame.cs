/*
 * Runs a strength-tester game. A draggable hammer held over the hitPoint socket for more than 1.5
 * seconds swings in three eased phases, then lights a random number of rows from 1 to 10 with a
 * matching sound, blinks them, and turns them off. Start waits until rhammer is assigned before it
 * resolves the hammer and subscribes to its events; OnDestroy and HandleDestroy remove these
 * subscriptions. canHit controls whether a swing may start, and isHitting pins the hammer to
 * hitPoint during a swing. Releasing the hammer or leaving the socket starts YGoBack, which eases
 * the hammer back to its draggable rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCHammerGame : DHMonoBehaviour
    {
        public DHEInstantiateParticleSystem starPart;
        public DHEInstantiateParticleSystem smokePart;
        public DHSocket hitPoint;
        public GameObject[] rows;
        public DHTagsDefinitions.SensitiveType socketTag;
        public AudioClip hit1;
        public AudioClip hit2;
        public AudioClip hit3;
        public AudioClip hit4;
        [TargetType(typeof(DHDraggableObject))]
        public RComponent rhammer;
        ParticleSystem starParticle;
        ParticleSystem smoke;
        DHDraggableObject hammer;
        bool canHit = true;
        public Vector2 offset;
        public float hitRot = 32;
        public float maxRot = -100;
        bool isHitting;

        IEnumerator Start()
        {
            // Polls once per frame. The particle systems and the hammer are read only after the
            // reference is assigned.
            while (!rhammer.IsAssigned())
                yield return null;
            starParticle = starPart.ParticleSystem;
            smoke = smokePart.ParticleSystem;
            hammer = rhammer.GetTarget<DHDraggableObject>();
            // If the target is not a DHDraggableObject, no handlers are attached and the game
            // never reacts.
            if (hammer != null)
            {
                hammer.OnDestroyEvent += this.HandleDestroy;
                hammer.OnOverSocketExit += this.HandleExit;
                hammer.OnOverSocketHold += this.HandleHold;
                hammer.OnPointerUp += this.HandleRelease;
                // HandleHold has two overloads: the Vector2 one answers pointer holds, and the
                // DHSocket one answers socket hovers.
                hammer.OnPointerHold += this.HandleHold;
            }
        }
        public void Play(int num)
        {
            StartCoroutine(YPlay(num));
        }
        IEnumerator YGoBack()
        {
            float count = 0;
            // Setting canHit first also ends any running YHit loop, because those loops continue
            // only while canHit is false. An interrupted swing therefore does not score.
            canHit = true;
            float startRot = hammer.LocalRotation;
            float endRot = hammer.draggableRotation;
            while (count < 1)
            {
                // A rate of 6 means each eased phase takes about a sixth of a second.
                count = Mathf.Clamp(count + Time.deltaTime * 6, 0, 1);
                hammer.Sprites.LocalRotation = Mathf.LerpAngle(startRot, endRot, count);
                yield return null;
            }
        }
        IEnumerator YHit(DHCHammerGame game)
        {
            // The int range gives a score from 1 to 10. YPlay indexes rows up to score minus 1, so
            // rows needs at least 10 entries.
            int hitPoint = UnityEngine.Random.Range(0, 10) + 1;
            canHit = false;
            isHitting = true;
            float count = 0;
            float startRot = hammer.LocalRotation;
            float endRot = maxRot;
            // Phase one winds up to -50, phase two swings from -51 to -120, and phase three eases
            // toward hitRot. Each phase stops early once canHit is set again.
            while (count < 1 && !canHit)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 6, 0, 1);
                hammer.Sprites.LocalRotation = Mathf.LerpAngle(startRot,-50, count);
                yield return null;
            }
            yield return null;
            count = 0;
            startRot = hammer.LocalRotation;
            endRot = hitRot;
            while (count < 1 && !canHit)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 6, 0, 1);
                hammer.Sprites.LocalRotation = Mathf.LerpAngle(-51, -120, count);
                yield return null;
            }
            yield return null;
            count = 0;
            startRot = hammer.LocalRotation;
            endRot = hitRot;
            while (count < 1 && !canHit)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 6, 0, 1);
                hammer.Sprites.LocalRotation = Mathf.LerpAngle(startRot, endRot, count);
                yield return null;
            }
            // Rows are lit only if no YGoBack reset canHit during the swing.
            if (!canHit)
                game.Play(hitPoint);
            yield return null;
            // After every swing the hammer eases back and canHit is restored, so the next hover
            // hold can start a new swing.
            StartCoroutine("YGoBack");
            isHitting = false;
        }
        IEnumerator YPlay(int num) 
        {
            // hitPoint's collider stays off for the whole display and is turned back on only after
            // the last row goes dark.
            hitPoint.SetCollider(false);
            smoke.Play();
            // Sound tiers: 10 plays hit4, 8 or 9 plays hit3, 4 to 7 plays hit2, and 1 to 3 plays
            // hit1.
            if (num == 10)
                DHSoundManager.Instance.Play(hit4);
            else if (num > 7)
                DHSoundManager.Instance.Play(hit3);
            else if (num > 3)
                DHSoundManager.Instance.Play(hit2);
            else
                DHSoundManager.Instance.Play(hit1);
            for (int i = 0; i < num; i++)
            {
                rows[i].SetActive(true);
                yield return new WaitForSeconds(0.1f);
            }
            if (num == 10)
            {
                starParticle.Play();
            }
            yield return new WaitForSeconds(0.5f);
            bool shown = true;
            // Six toggles starting from the shown state: the rows go off, on, off, on, off, on, so
            // they end up visible, with 0.3 s per step.
            for (int b = 0; b < 6; b++)
            {
                shown = !shown;
                for (int j = 0; j < num; j++)
                    rows[j].SetActive(shown);
                yield return new WaitForSeconds(0.3f);
            }
            yield return new WaitForSeconds(0.5f);
            // Rows turn off in the reverse of the order in which they lit.
            for (int i = num-1; i >= 0; i--)
            {
                rows[i].SetActive(false);
                yield return new WaitForSeconds(0.1f);
            }
            hitPoint.SetCollider(true);
        }
        void OnDestroy()
        {
            if(hammer != null)
            {
                hammer.OnDestroyEvent -= this.HandleDestroy;
                hammer.OnOverSocketExit -= this.HandleExit;
                hammer.OnOverSocketHold -= this.HandleHold;
                hammer.OnPointerUp -= this.HandleRelease;
                hammer.OnPointerHold -= this.HandleHold;
            }
        }
        void HandleDestroy(object sender)
        {
            var g = sender as DHDraggableObject;
            if (g != null)
            {
                g.OnOverSocketExit -= this.HandleExit;
                g.OnOverSocketHold -= this.HandleHold;
                g.OnPointerUp -= this.HandleRelease;
                g.OnPointerHold -= this.HandleHold;
            }
        }

        void HandleHold(object sender, Vector2 position)
        {

            if (isHitting)
            {
                // During a swing, each pointer hold puts the hammer back at hitPoint minus offset.
                hammer.WorldPosition = hitPoint.WorldPosition - offset;
            }
        }
        void HandleExit(object sender, DHSocket socket)
        {
            StopCoroutine("YHit");
            StopCoroutine("YPlay");
            StartCoroutine("YGoBack");
        }
        void HandleRelease(object sender, Vector2 position)
        {
            StopCoroutine("YHit");
            StopCoroutine("YPlay");
            StartCoroutine("YGoBack");
        }
        void HandleHold(object sender, DHSocket socket)
        {
            if(canHit && socket == hitPoint)
            {
                hammer.WorldPosition = hitPoint.WorldPosition - offset;
                // A hover longer than 1.5 starts a swing. YHit clears canHit before its first
                // yield, so later hold events do not start more swings.
                if (hammer.TimeHoverSocket > 1.5f)
                {
                    // Stops any running return easing so that it does not also write the rotation
                    // during the swing.
                    StopCoroutine("YGoBack");
                    StartCoroutine(YHit(this));
                }
            }
        }
    }
}
