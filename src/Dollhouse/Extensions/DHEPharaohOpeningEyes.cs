/*
 * Opens the cleopatra and pharaoh eye sprites once the jewel socket is full and sets them back to
 * blinking whenever an item is removed. The first fill also plays the explosion sound and the
 * child particles, guarded by hasPlayed. Each fill moves moveThis to its parent's origin.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions {
    public class DHEPharaohOpeningEyes : DHMonoBehaviour {
        public DHSocket jewelSocket;
        public Sprite blinkEyes;
        public Sprite openEyes;
        public AudioClip explosionSound;

        public SpriteRenderer cleopatraEyes;
        public SpriteRenderer pharaohEyes;

        public Transform moveThis;

        public bool hasPlayed;

        void Start() {
            jewelSocket.OnReceivedObject += HandleReceive;
            jewelSocket.OnRemovedObject += HandleRemove;
        }

        private void HandleReceive(object sender, DHDraggableObject draggable) {
            // Only a full socket counts: with maxAcceptedItems of 3, the first two jewels change
            // nothing and the third opens the eyes.
            if (jewelSocket.Count == jewelSocket.maxAcceptedItems) {
                cleopatraEyes.sprite = openEyes;
                pharaohEyes.sprite = openEyes;
                if (!hasPlayed) {
                    ManagerSingleton<DHSoundManager>.Instance.Play(explosionSound, 1f, 0f, false, false, transform, false, false, 1f);
                    GetComponentInChildren<ParticleSystem>().Play();
                    hasPlayed = true;
                }

                moveThis.transform.localPosition = Vector3.zero;
            }
        }

        private void HandleRemove(object sender, DHDraggableObject draggable) {
            cleopatraEyes.sprite = blinkEyes;
            pharaohEyes.sprite = blinkEyes;
        }

        void OnDestroy() {
            jewelSocket.OnReceivedObject -= HandleReceive;
            jewelSocket.OnRemovedObject -= HandleRemove;
        }
    }
}
