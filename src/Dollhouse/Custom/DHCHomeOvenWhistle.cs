/*
 * Rotates a draggable placed on an oven while that oven's particle emission is on, polling every
 * checkTime seconds. Receiving an object with DHEOnReceiveRotation starts a CheckMyDraggable
 * coroutine; each check either switches rotation and starts a check for the opposite change, or
 * starts another check of the same kind. checks holds the latest coroutine per draggable so
 * removal can stop it, and ovens already holding a draggable at start are handled as if just
 * received.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Custom {
    public class DHCHomeOvenWhistle : DHMonoBehaviour {
        public DHSocket mySocket;
        public List<Oven> myOvens;
        public float checkTime = 5f;
        private Dictionary<DHDraggableObject, Coroutine> checks = new Dictionary<DHDraggableObject, Coroutine>();

        IEnumerator Start() {
            mySocket.OnReceivedObject += MySocket_OnReceivedObject;
            mySocket.OnRemovedObject += MySocket_OnRemovedObject;
            mySocket.OnDiscardObject += MySocket_OnRemovedObject;
            foreach (Oven myOven in myOvens) {
                DHDraggableObject draggable = myOven.position.GetComponentInChildren<DHDraggableObject>();
                if (null != draggable) {
                    MySocket_OnReceivedObject(this, draggable);
                }
            }
            yield return null;
        }
        private void MySocket_OnReceivedObject(object sender, DHDraggableObject draggable) {
            DHEOnReceiveRotation onReceiveRotation = draggable.GetComponent<DHEOnReceiveRotation>();
            if (null != onReceiveRotation) {
                // Only draggables with DHEOnReceiveRotation are polled.
                checks[draggable] = StartCoroutine(CheckMyDraggable(draggable, onReceiveRotation, true));
            }
        }
        private void MySocket_OnRemovedObject(object sender, DHDraggableObject draggable) {
            DHEOnReceiveRotation onReceiveRotation = draggable.GetComponent<DHEOnReceiveRotation>();
            if (null != onReceiveRotation) {
                if (checks.TryGetValue(draggable, out Coroutine check)) {
                    if (null != check) {
                        StopCoroutine(check);
                    }
                    checks.Remove(draggable);
                }
                // Rotation stops on removal even when no check was pending.
                onReceiveRotation.StopRotate();
            }
        }
        IEnumerator CheckMyDraggable(DHDraggableObject draggable, DHEOnReceiveRotation onReceiveRotation, bool toPlay) {
            // With checkTime 5 and an object placed at t=0, an oven lit at t=2 starts rotation at
            // the t=5 check, and switching it off at t=7 stops it at t=10.
            yield return new WaitForSeconds(checkTime);
            foreach (Oven myOven in myOvens) {
                // The draggable is matched by what sits under each oven's position transform, not
                // by the socket that raised the event.
                if (myOven.position.GetComponentInChildren<DHDraggableObject>() == draggable) {
                    if (toPlay) {
                        ParticleSystem.EmissionModule psEmission = myOven.particleInstantiater.ParticleSystem.emission;
                        if (psEmission.enabled == true) {
                            onReceiveRotation.StartRotate();
                            checks[draggable] = StartCoroutine(CheckMyDraggable(draggable, onReceiveRotation, false));
                            yield break;
                        }
                    }else
                    {
                        if (myOven.particleInstantiater.ParticleSystem.emission.enabled == false) {
                            onReceiveRotation.StopRotate();
                            checks[draggable] = StartCoroutine(CheckMyDraggable(draggable, onReceiveRotation, true));
                            yield break;
                        }
                    }
                }

            }
            // No matching oven or no change yet: poll again with the same toPlay.
            checks[draggable] = StartCoroutine(CheckMyDraggable(draggable, onReceiveRotation, toPlay));
        }
        void OnDestroy() {
            mySocket.OnReceivedObject -= MySocket_OnReceivedObject;
            mySocket.OnRemovedObject -= MySocket_OnRemovedObject;
            mySocket.OnDiscardObject -= MySocket_OnRemovedObject;
        }

        /// <summary>
        /// Pairs an oven's particle source with the transform under which its draggable sits.
        /// </summary>
        [System.Serializable]
        public struct Oven {
            public DHEInstantiateParticleSystem particleInstantiater;
            public Transform position;
        }
    }
}
