/*
 * Toggles a cinema curtain on pointer down. From open, it plays the animator state "Open",
 * disables both edge colliders and marks itself closed one second later. From closed, it plays
 * "Close", enables the colliders and marks itself open one second later. canChange ignores taps
 * during that second, and the sound is stopped in the callbacks.
 */
using UnityEngine;
using Dollhouse.Core;
using DG.Tweening;

namespace Dollhouse.Custom.Cinema {
    public class DHCCinemaCinemaRoomCurtains : DHInteractive {
        private Animator animator;
        private DHAudioController ac;
        public bool canChange;
        public bool isOpen;
        public AudioClip curtainSound;

        public EdgeCollider2D edge1;
        public EdgeCollider2D edge2;

        protected override void OnPointerUp (object sender, Vector2 position) {
        }

        protected override void OnPointerDown (object sender, Vector2 position) {

            //这个地方就是由开状态到关状态
            if (canChange && isOpen) {
                canChange = false;
                animator.Play ("Open");
                if (ac != null) ac.Play ();
                edge1.enabled = false;
                edge2.enabled = false;
                // Invoke calls the method by name, so renaming Closed or Opened stops the state
                // from ever being reset.
                Invoke ("Closed", 1f);
            }

            if (canChange && !isOpen) {
                canChange = false;
                if (ac != null) ac.Play ();
                animator.Play ("Close");
                edge1.enabled = true;
                edge2.enabled = true;
                Invoke ("Opened", 1f);
            }

        }

        void Start () {
            if (curtainSound != null) {
                ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (curtainSound);
            }

            animator = GetComponent<Animator> ();
            // Starts open and ready, whatever was set in the inspector.
            isOpen = true;
            canChange = true;
        }

        void Opened () {
            canChange = true;
            isOpen = true;
            if (ac != null) ac.Stop ();
        }

        void Closed () {
            isOpen = false;
            canChange = true;
            if (ac != null) ac.Stop ();
        }
    }
}
