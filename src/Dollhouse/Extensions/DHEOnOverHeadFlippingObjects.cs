/*
 * Reacts to this held object being over or received into sockets. Over headSocket, it plays a
 * blowing particle effect and a sound once per entry and flips the child sprite horizontally to
 * face the socket. Leaving that socket or releasing the pointer stops both. When received into
 * leftHand or rightHand with forcedPositionInHand set, the first DHDraggableObject under that
 * socket is mirrored or unmirrored. effectIsPlaying is shared by the hold, exit and pointer-up
 * handlers, and a save or load stops any playing effect and sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions
{
    public class DHEOnOverHeadFlippingObjects : DHInteractive
    {
        public bool resetScaleOnMouseUp;
        public ParticleSystem blowingEffect;
        public DHEInstantiateParticleSystem psInst;
        public DHSocketTag headSocket;
        public bool flipIt;

        public bool soundLoop;
        public AudioClip sound;

        public bool forcedPositionInHand;

        public DHSocketTag leftHand;

        public DHSocketTag rightHand;

        /// <summary>
        /// Set when the effect or sound starts over the head socket, and cleared on exit or pointer
        /// up, so each entry starts them only once.
        /// </summary>
        private bool effectIsPlaying;
        /// <summary>
        /// With soundLoop, this is the looping controller from Start, which is replayed. Otherwise
        /// it is replaced by the controller returned from each one-shot Play.
        /// </summary>
        private DHAudioController ac;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            if (resetScaleOnMouseUp)
            {
                GetComponentInChildren<SpriteRenderer>().transform.localScale = new Vector3(1, 1, 1);
            }
            if (blowingEffect != null)
                blowingEffect.Stop();

            if (null != ac && ac.IsPlaying)
                ac.Stop();

            effectIsPlaying = false;
        }

        /// <summary>
        /// This empty override does not call base, so the base pointer-down handling is skipped.
        /// </summary>
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }


        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);

            if (forcedPositionInHand)
            {
                // Tags are compared by name. The left hand mirrors the held object with x scale
                // -1, and the right hand sets 1.
                if (socket.socketTag.name == leftHand.socketTag.name)
                    socket.GetComponentInChildren<DHDraggableObject>().Scale = new Vector2(-1, 1);
                else if (socket.socketTag.name == rightHand.socketTag.name)
                    socket.GetComponentInChildren<DHDraggableObject>().Scale = new Vector2(1, 1);
            }

        }

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            if (headSocket.socketTag.name == socket.socketTag.name)
            {
                // Without a particle effect, the else branch below still plays the sound once per
                // entry.
                if (blowingEffect != null && !effectIsPlaying)
                {
                    blowingEffect.Play();
                    if (sound != null)
                    {
                        if (soundLoop)
                        {
                            if (!ac.IsPlaying)
                                ac.Play();
                        }
                        else
                            ac = ManagerSingleton<DHSoundManager>.Instance.Play(sound, 1.0f, 0.0f, soundLoop, false, transform);
                    }
                    effectIsPlaying = true;
                }
                else if (sound != null && !effectIsPlaying)
                {
                    effectIsPlaying = true;
                    if (soundLoop)
                    {
                        if (!ac.IsPlaying)
                            ac.Play();
                    }
                    else
                        ac = ManagerSingleton<DHSoundManager>.Instance.Play(sound, 1.0f, 0.0f, soundLoop, false, transform);

                }

                // Faces the sprite toward the socket. With flipIt off, an object to the right of
                // the socket gets x scale -1 and one to the left gets 1; flipIt swaps the two.
                if (!flipIt)
                {
                    if (transform.position.x > socket.transform.position.x)
                        GetComponentInChildren<SpriteRenderer>().transform.localScale = new Vector3(-1, 1, 1);
                    else
                        GetComponentInChildren<SpriteRenderer>().transform.localScale = new Vector3(1, 1, 1);
                }
                else
                {
                    if (transform.position.x > socket.transform.position.x)
                        GetComponentInChildren<SpriteRenderer>().transform.localScale = new Vector3(1, 1, 1);
                    else
                        GetComponentInChildren<SpriteRenderer>().transform.localScale = new Vector3(-1, 1, 1);
                }
            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            if (headSocket.socketTag.name == socket.socketTag.name)
            {
                effectIsPlaying = false;
                if (blowingEffect != null)
                    blowingEffect.Stop();

                // Only the looping sound is stopped here. A one-shot keeps playing until it ends
                // or the pointer is released.
                if (null != sound && soundLoop && ac.IsPlaying)
                    ac.Stop();
            }

        }

        IEnumerator Start()
        {
            if (psInst != null)
                blowingEffect = psInst.ParticleSystem;

            if (null != sound)
            {
                ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(sound, true);
                ac.Loop = soundLoop;
            }
            // After a one-frame wait, subscribes one handler to both save and load.
            yield return null;

            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
            DHSharing.Instance.onBeforeLoad += HandleBeforeSave;
        }

        void HandleBeforeSave()
        {
            if (null != ac && ac.IsPlaying)
                ac.Stop();
            if (null != blowingEffect && blowingEffect.isPlaying)
                blowingEffect.Stop();
        }

        void OnDestroy()
        {
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
            DHSharing.Instance.onBeforeLoad -= HandleBeforeSave;
        }
    }
}
