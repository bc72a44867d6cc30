/*
 * Turns the held object's sprite toward a nearby socket with the configured tag while the pointer
 * is held, within the limits in clampRotation. Each hold frame runs one socket query around
 * circleCastTarget, or around this object if that is not set. It compares the result with
 * currentSocket and calls EnterInTargetArea, StayOnTargetArea or ExitFromTargetArea. Entering
 * records the rotation to restore, staying rotates the sprite and plays the sound and particles,
 * and leaving starts YResetRotation to turn back. Start must create the looping audio controller
 * before these handlers can play or stop it.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using System.Collections.Generic;

namespace Dollhouse.Extensions
{
    public class DHELookTo : DHInteractive
    {  
        //Specific rotation values
        [MinMaxSlider(-90f, 90f)]
        public Vector2 clampRotation;

        public ParticleSystem particleEffect;

        [Dollhouse.Core.TagType(Dollhouse.Core.DHTagsDefinitions.TagCategory.Type.Socket)]
        public Dollhouse.Core.DHTagsDefinitions.SensitiveType socketTag;
        public float animateSpeed = 4f;

        public AudioClip sound;

        public DHEInstantiateParticleSystem partInst;

        public Transform circleCastTarget;
        /// <summary>
        /// x is the inner distance: a socket closer than this to the target is discarded. y is the
        /// radius passed to the socket query.
        /// </summary>
        [MinMaxSlider(0f, 2f)]
        public Vector2 radius;
        /// <summary>
        /// Socket found on the last hold frame. It is null when none was found or the found one was
        /// discarded.
        /// </summary>
        private DHSocket currentSocket;

        private DHAudioController soundAc;

        /// <summary>
        /// Sprite local rotation captured on entry, which YResetRotation returns to after the
        /// socket is left.
        /// </summary>
        private float defaultRotation;
        /// <summary>
        /// Ramp from 0 to 1 that scales the rotation lerp, so turning starts slowly after each
        /// entry.
        /// </summary>
        private float startLerp;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            if (null != soundAc)
            {
                soundAc.Stop();
            }
            if (null != particleEffect)
            {
                particleEffect.Stop();
            }
            GetObject<DHDraggableObject>().Sprites.LocalRotation = 0f;
            if (null != currentSocket)
            {
                ExitFromTargetArea(currentSocket);
                currentSocket = null;
            }
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // The cast is a conversion from this component to the draggable whose Physics and
            // socket query are used below.
            DHDraggableObject draggable = this;
            var target = null != circleCastTarget ? (Vector3)circleCastTarget.position : (Vector3)transform.position;
            // The delegate returns true only when the draggable reports the socket's tag through
            // ContainsSocketTag and that tag is not socketTag. In every other case it returns
            // false.
            System.Func<DHSocket, bool> ignoreDelegate = (socket) =>
            {
                if (null == draggable.ContainsSocketTag(socket.socketTag))
                {
                    return false;
                }
                if (socket.socketTag == socketTag)
                {
                    return false;
                }
                return true;
            };
            // The delegate is added just before the one query and removed right after it, so it
            // affects no other query.
            draggable.socketIgnoreInterogations += ignoreDelegate;
            var interrogation = draggable.Physics.GetSensitiveUnderMe(draggable, target, true, radius.y);
            draggable.socketIgnoreInterogations -= ignoreDelegate;
            // Example with radius (0.3, 1.5): a socket found 0.2 units from the target is dropped,
            // one at 1.0 is kept.
            if (null != interrogation && Vector2.Distance(target, ((Component)interrogation).transform.position) < radius.x)
            {
                interrogation = null;
            }
            var overSocket = interrogation as DHSocket;

            // Only a change of socket fires exit and enter; the same socket on later frames is
            // treated as a stay.
            if (overSocket != currentSocket)
            {
                if (null != currentSocket)
                {
                    ExitFromTargetArea(currentSocket);
                }
                if (null != overSocket)
                {
                    EnterInTargetArea(overSocket);
                }
                currentSocket = overSocket;
            }
            else if (null != currentSocket)
            {
                StayOnTargetArea(overSocket);
            }

        }
        /// <summary>
        /// Sockets with any other tag name are ignored on entry, so no default rotation is recorded
        /// for them.
        /// </summary>
        void EnterInTargetArea(DHSocket socket)
        {
            if (socket.socketTag.name != socketTag.name)
                return;
            defaultRotation = GetObject<DHDraggableObject>().Sprites.LocalRotation;
            startLerp = 0f;
            // Stops any YResetRotation still running from an earlier exit, so it cannot fight the
            // new aim.
            StopAllCoroutines();
        }

        void StayOnTargetArea(DHSocket socket)
        {
            if (socket.socketTag.name != socketTag.name)
                return;
           
            if (null != soundAc && !soundAc.IsPlaying)
            {
                soundAc.Play();
            }

            // At 4 per second the ramp reaches 1 after about 0.25 s and is then held at 1.
            if (startLerp < 1f)
            {
                startLerp += Time.deltaTime * 4f;
                if (startLerp > 1f)
                {
                    startLerp = 1f;
                }
            }

            Vector3 v3 = socket.WorldPosition - GetObject<DHDraggableObject>().Sprites.WorldPosition;
            v3.Normalize();

            // Atan2 gives the direction from the sprite to the socket in the range -180 to 180
            // degrees.
            float angle = Mathf.Atan2(v3.y, v3.x) * Mathf.Rad2Deg;
            float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
            // The clamp is done on the sine and then Asin maps back, so newAngle always lies
            // between clampRotation.x and clampRotation.y within -90 to 90. Example with
            // clampRotation (-45, 45): a socket at 60 degrees gives sin 0.866, clamped to 0.707,
            // so newAngle is 45.
            sin = Mathf.Clamp(sin, Mathf.Sin(clampRotation.x * Mathf.Deg2Rad), Mathf.Sin(clampRotation.y * Mathf.Deg2Rad));
            float newAngle = Mathf.Asin(sin) * Mathf.Rad2Deg;

            // A socket behind the object (angle beyond ±90) mirrors the sprite with a negative x
            // scale and uses 360 - newAngle. Example: a socket at 150 degrees gives newAngle 30
            // and angle 330.
            if (angle > 90f || angle < -90f)
            {
                angle = 360f - newAngle;
                GetObject<DHDraggableObject>().Sprites.Scale = new Vector2(-Mathf.Abs(GetObject<DHDraggableObject>().Sprites.Scale.x), GetObject<DHDraggableObject>().Sprites.Scale.y);
                if (null != particleEffect)
                {
                    particleEffect.Play();
                }
            }
            else
            {
                GetObject<DHDraggableObject>().Sprites.Scale = new Vector2(Mathf.Abs(GetObject<DHDraggableObject>().Sprites.Scale.x), GetObject<DHDraggableObject>().Sprites.Scale.y);
                if (null != particleEffect )
                {
                    particleEffect.Play();
                }
                angle = newAngle;
            }

            Quaternion newRot = Quaternion.Euler(0f, 0f, angle);

            // The lerp factor is startLerp * animateSpeed * deltaTime, so with animateSpeed 4 at
            // 60 fps it moves about 7% of the way per frame once the ramp is full.
            GetObject<DHDraggableObject>().Sprites.transform.rotation = Quaternion.Lerp(GetObject<DHDraggableObject>().Sprites.transform.rotation, newRot, startLerp * animateSpeed * Time.deltaTime);

        }

        void ExitFromTargetArea(DHSocket socket)
        {
             // The sound is stopped before the tag check, so leaving a socket with any tag
             // silences it.
             if (null != soundAc && soundAc.IsPlaying)
            {
                soundAc.Stop();
            }
            if (socket.socketTag.name != socketTag.name)
                return;
      
            GetObject<DHDraggableObject>().Sprites.Scale = new Vector2(Mathf.Abs(GetObject<DHDraggableObject>().Sprites.Scale.x), GetObject<DHDraggableObject>().Sprites.Scale.y);
            if (null != particleEffect)
            {
                particleEffect.Stop();
            }
            if (null != soundAc)
            {
                soundAc.Stop();
            }
            // Rotation is eased back to defaultRotation rather than snapped. EnterInTargetArea
            // cancels this coroutine if a socket is entered again.
            StartCoroutine(YResetRotation());
        }

        void Start()
        {
            // The controller is created through Play and stopped at once, so a controller exists
            // for later Play and Stop calls without the sound playing at start.
            soundAc = DHSoundManager.Instance.Play(sound, 1f, 0f, true, false, transform);
            soundAc.Stop();
            if (null != partInst  )
            {
                // An assigned partInst replaces any particleEffect set in the inspector.
                particleEffect = partInst.ParticleSystem;
            }
        }
        /// <summary>
        /// It lerps from the current local rotation to defaultRotation over about 0.1 s, since the
        /// counter grows by 10 per second. LerpAngle takes the shorter way round.
        /// </summary>
        IEnumerator YResetRotation()
        {
            float fromRot = GetObject<DHDraggableObject>().Sprites.LocalRotation;
            float toRot = defaultRotation;

           
            float counter = 0f;
            while (counter < 1f)
            {
                counter = Mathf.Clamp(counter + Time.deltaTime * 10f, 0f, 1f);
                GetObject<DHDraggableObject>().Sprites.LocalRotation = Mathf.LerpAngle(fromRot, toRot, counter);
                
                yield return null;
            }
            
        }
    }
}
