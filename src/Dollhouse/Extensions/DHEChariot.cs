/*
 * Drives a chariot to the right across the ground it lands on, with a looping sound and a
 * frame-by-frame sprite animation. Start allocates the looping audio and registers a pre-save
 * hook. Placing the chariot on ground outside any socket starts the movement coroutine. Pressing
 * it, saving, or touching an object with DHERepelObject stops the movement and the sound.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEChariot : DHInteractive
    {
        public AudioClip movingSound;
        public bool soundIsOn;
        DHAudioController ac;
        public Transform front;
        public float animSpeed;
        public Transform animationTransf;
        /// <summary>
        /// Index of the animation child whose SpriteRenderer is currently enabled.
        /// </summary>
        int curr;

        /// <summary>
        /// On the first enable this runs before Start, when ac is still null, so only later
        /// re-enables stop the sound here.
        /// </summary>
        void OnEnable()
        {
            if (ac != null)
            {
                ac.Stop();
                soundIsOn = false;
            }
        }

        void Start()
        {
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;

            ac = DHSoundManager.Instance.AllocForCustomUse(movingSound,false,true,transform);
            ac.Loop = true;
            ac.LockZToCamera = true;
            this.soundIsOn = false;
            ac.Stop();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }

        /// <summary>
        /// Resets to the first animation frame so the chariot is at rest when saved.
        /// </summary>
        void HandleBeforeSave()
        {
            this.soundIsOn = false;
            ac.Stop();
            StopAllCoroutines();

            animationTransf.GetChild(curr).GetComponent<SpriteRenderer>().enabled = false;
            curr = 0;
            animationTransf.GetChild(curr).GetComponent<SpriteRenderer>().enabled = true;
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            StopAllCoroutines();
            this.ac.Stop();
            this.soundIsOn = false;
        }

        /// <summary>
        /// The chariot moves only when it is not held inside a socket.
        /// </summary>
        protected override void OnGroundPlaced(object sender, Collider2D collision)
        {
            base.OnGroundPlaced(sender, collision);
            PolygonCollider2D pol2d = collision.GetComponent<PolygonCollider2D>();
            if (GetComponentInParent<DHSocket>() == null)
                StartCoroutine(YMoveChariot(pol2d));
        }

        /// <summary>
        /// Keeps moving while the point one unit to the right of the chariot is still inside the
        /// ground collider.
        /// </summary>
        IEnumerator YMoveChariot(PolygonCollider2D pol2d)
        {
            float changeTime = Time.time + animSpeed;
            // A zero-direction raycast acts as a point test at the front position.
            var hit = Physics2D.RaycastAll(front.position, Vector2.zero, 1, LayerMask.GetMask("L_INTERACTIVE"));
            while (pol2d.OverlapPoint((Vector2)transform.position + new Vector2(1.0f, 0.0f)))
            {
                hit = Physics2D.RaycastAll(front.position, Vector2.zero, 1, LayerMask.GetMask("L_INTERACTIVE"));
                foreach (var h in hit)
                {
                    if (h && h.transform.GetComponentInChildren<DHERepelObject>() != null)
                    {
                        soundIsOn = false;
                        ac.Stop();
                        yield break;
                    }
                }

                var startPos = transform.position;
                var endPos = startPos + new Vector3(3, 0.0f, 0.0f);

                // Lerp with t = deltaTime × 2 over a 3-unit span moves 6 × deltaTime per frame.
                // Example: at deltaTime 0.02 that is 0.12 units per frame, or about 6 units per
                // second at any frame rate.
                transform.position = Vector3.Lerp(startPos, endPos, Time.deltaTime * 2.0f);

                if (soundIsOn == false)
                {
                    soundIsOn = true;
                    ac.Play();
                }

                // Animation frames step through the children in order and wrap around. Example:
                // with 3 children the sequence is 0, 1, 2, 0.
                if (Time.time > changeTime)
                {
                    animationTransf.GetChild(curr).GetComponent<SpriteRenderer>().enabled = false;
                    if (curr < animationTransf.childCount - 1)
                        curr++;
                    else
                        curr = 0;
                    changeTime = Time.time + animSpeed;
                    animationTransf.GetChild(curr).GetComponent<SpriteRenderer>().enabled = true;
                }
                // Ground that itself has DHERepelObject ends the loop after one step.
                if (pol2d.GetComponent<DHERepelObject>() != null)
                {
                    print("was called");
                    break;
                }
                yield return null;
            }
            // Stops the sound when the chariot leaves the ground or the loop breaks.
            if (soundIsOn == true)
            {
                soundIsOn = false;
                ac.Stop();
            }
        }
    }
}
