/*
 * Plays an animator state while a draggable sits in the socket and returns to the default state
 * when the draggable is removed, discarded, or a shared save is about to run.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Custom {
    public class DHCHomeOnSitAnimation : DHMonoBehaviour {
        public DHSocket socket;
        public Animator animator;
        public string stateName;
        public string startStateName;

        IEnumerator Start() {
            if (null == socket) {
                // Without a socket the coroutine throws before any handler is hooked.
                throw new MissingReferenceException();
            }
            // An object already seated at start plays the sit state at once.
            if(null != socket.GetComponentInChildren<DHDraggableObject>()) {
                HandleReceivedObject(this,socket.GetComponentInChildren<DHDraggableObject>());
            }
            socket.OnReceivedObject += HandleReceivedObject;
            socket.OnRemovedObject += HandleRemovedObject;
            socket.OnDiscardObject += HandleRemovedObject;
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
            yield return null;
        }

        void HandleReceivedObject(object sender, DHDraggableObject draggable) {
            // Starts stateName on layer 0 at normalized time 0.25, a quarter into the clip.
            animator.Play(stateName, 0, 0.25f);
        }
        void HandleRemovedObject(object sender, DHDraggableObject draggable) {
            animator.Play("default");
        }
        void HandleBeforeSave() {
            // Nothing in this component replays the sit state after the save.
            if (null != socket.GetComponentInChildren<DHDraggableObject>()) {
                HandleRemovedObject(this, socket.GetComponentInChildren<DHDraggableObject>());
            }
        }
        void OnDestroy() {
            socket.OnReceivedObject -= HandleReceivedObject;
            socket.OnRemovedObject -= HandleRemovedObject;
            socket.OnDiscardObject -= HandleRemovedObject;
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }
    }

}
