/*
 * Makes draggables that land here hop repeatedly, with a sound and a brief sprite swap on each
 * hop. An object arrives by colliding with placement, which also records it in items until it is
 * pressed, or by being received by socket; both start a Jump from its current height. Each Jump
 * runs one arc and chains the next, ending when the object leaves this socket or placement or
 * drifts over 3 units away.
 */
using Dollhouse.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Custom {
    public class DHCHomeJump : DHMonoBehaviour {
        public DHSocket socket;
        public DHPlacementCollider placement;
        public AudioClip sound;

        [Header("On Jump Sprite Change")]
        public SpriteRenderer spriteRenderer;
        public Sprite defaultSprite;
        public Sprite newSprite;

        public float duration = 1f;
        public float spriteChangeDuration = 0.1f;

        /// <summary>
        /// Objects collected through placement collisions; Refresh turns each one's Rigidbody2D
        /// back to Dynamic and empties the list.
        /// </summary>
        public List<DHDraggableObject> items = new List<DHDraggableObject>();
        /// <summary>
        /// Character controllers subscribed to OnBecameVisible after drifting away, kept so
        /// OnDestroy can unsubscribe them.
        /// </summary>
        private List<Extensions.DHECharacterController> watchedControllers = new List<Extensions.DHECharacterController>();

        IEnumerator Start() {
            if (null != placement) {
                placement.OnCollision += HandleCollision;
            }
            if (null != socket) {
                socket.OnReceivedObject += HandleReceivedObject;
            }
            if(null != spriteRenderer && null != newSprite && null!= defaultSprite) {
                // Starts on the default sprite, only when all three sprite fields are set.
                ChangeMySpriteToDefault();
            }
            Refresh();
            yield return null;
        }
        void Refresh() {
            foreach(DHDraggableObject child in items) {
                Rigidbody2D rb = child.GetComponent<Rigidbody2D>();
                if (null != rb) {
                    rb.bodyType = RigidbodyType2D.Dynamic;
                }
            }
            items.Clear();
        }
        void HandleCollision(object sender, Collision2D collision) {
            if (null == collision.gameObject.GetComponent<DHDraggableObject>()) {
                return;
            }
            DHDraggableObject draggable = collision.gameObject.GetComponent<DHDraggableObject>();
            // The items check keeps repeated collisions with the same object from subscribing
            // twice or stacking extra Jump loops.
            if (!items.Contains(draggable)) {
                draggable.OnPointerDown += Draggable_OnPointerDown;
                items.Add(draggable);
                StartCoroutine(Jump(draggable, draggable.WorldPositionY));
            }
        }
        void HandleReceivedObject(object sender, DHDraggableObject draggable) {
            // Socket arrivals hop too but are not added to items.
            StartCoroutine(Jump(draggable, draggable.WorldPositionY));
        }
        void Draggable_OnPointerDown(object sender, Vector2 position) {
            DHDraggableObject draggable = (DHDraggableObject)sender;
            items.Remove(draggable);
            draggable.OnPointerDown -= Draggable_OnPointerDown;
        }
        IEnumerator Jump(DHDraggableObject draggable, float jumpHT, float delay = 0f) {
            yield return new WaitForSeconds(delay);
            PlayMySound();
            ChangeMySprite();
            float startTime = Time.time;
            float endTime = Time.time + duration;
            while (Time.time < endTime) {
                // With both references set, the object must still sit in both; an unset one skips
                // its own test.
                if (null != socket && socket != draggable.CurrentSocketParent || null != placement && placement != draggable.CurrentPlacementParent) {
                    yield break;
                }
                // Beyond 3 units the hopping stops; a character controller is watched so
                // HandleBecameVisible can check its distance again.
                if (Vector2.Distance(draggable.transform.position, transform.position) > 3f) {
                    if (null != draggable.GetComponent<Extensions.DHECharacterController>()) {
                        draggable.GetComponent<Extensions.DHECharacterController>().OnBecameVisible += HandleBecameVisible;
                        watchedControllers.Add(draggable.GetComponent<Extensions.DHECharacterController>());
                    }
                    yield break;
                }
                // Height follows one half sine arc peaking 1 unit above jumpHT; with duration 1,
                // 0.25 s in it is about 0.71 above, 0.5 s in exactly 1.
                draggable.WorldPositionY = jumpHT + Mathf.Sin(Mathf.PI * (Time.time - startTime) / duration);
                yield return null;
            }
            // Chains the next hop from the same base height, so hops continue with no limit.
            StartCoroutine(Jump(draggable, jumpHT));
        }
        void HandleBecameVisible(object sender) {
            Extensions.DHECharacterController obj = (Extensions.DHECharacterController)sender;
            obj.OnBecameVisible -= HandleBecameVisible;
            watchedControllers.Remove(obj);
            // Only a controller back within 3 units gets its body set to Dynamic, and then every
            // tracked item is released too.
            if (Vector2.Distance(obj.transform.position, transform.position) <= 3f) {
                obj.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                Refresh();
            }
        }
        private void PlayMySound() {
            if (null != sound) {
                DHAudioController a = ManagerSingleton<DHSoundManager>.Instance.Play(sound, 1.0f, 0f, false, true, transform, false, false, 0.1f);
                // The sound object is destroyed at 90% of duration, e.g. 0.9 s for a 1 s hop,
                // before the next hop plays its own.
                StartCoroutine(DestroyMySound(a.gameObject, duration * .9f));
            }
        }
        IEnumerator DestroyMySound(GameObject destroyThat, float delay) {
            yield return new WaitForSeconds(delay);
            Destroy(destroyThat);
        }
        void ChangeMySprite() {
            if(null != spriteRenderer && null != newSprite && null != defaultSprite) {
                spriteRenderer.sprite = newSprite;
                // CancelInvoke drops any pending revert, so overlapping hops restart the timer
                // instead of reverting early.
                CancelInvoke();
                Invoke("ChangeMySpriteToDefault", spriteChangeDuration);
            }
        }
        void ChangeMySpriteToDefault() {
            spriteRenderer.sprite = defaultSprite;
        }
        void OnDestroy() {
            if (null != placement) {
                placement.OnCollision -= HandleCollision;
            }
            if (null != socket) {
                socket.OnReceivedObject -= HandleReceivedObject;
            }
            foreach (Extensions.DHECharacterController controller in watchedControllers) {
                if (null != controller) {
                    controller.OnBecameVisible -= HandleBecameVisible;
                }
            }
            watchedControllers.Clear();
            foreach (DHDraggableObject item in items) {
                if (null != item) {
                    item.OnPointerDown -= Draggable_OnPointerDown;
                }
            }
        }
    }
}
