/*
 * Clicking the chest alternately releases and recalls a ghost. Releasing unparents the ghost, puts
 * it at a fixed scene position, plays a scream and fades it in while its hovering starts.
 * Recalling fades it out, closes the chest animation if it is open and returns the ghost to
 * backup. Each click disables the chest's BoxCollider2D and clears canChange for 2.7 s, until
 * CanChange restores both, and the save hook forces a fade-out.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaGhostChest : DHInteractive
    {
        /// <summary>
        /// Holds the chest that ran Awake most recently; a second instance would overwrite it.
        /// </summary>
        public static DHCCinemaGhostChest Instance;
        public Animator anim;
        /// <summary>
        /// True while the ghost is out. A click sets or clears it, and the end of a fade-out also
        /// clears it.
        /// </summary>
        public bool isFaded;
        public DHDraggableObject ghost;
        public AudioClip ghostScream;
        public bool fadeOnce;
        public bool canChange;

        /// <summary>
        /// Position the ghost returns to once it has faded out.
        /// </summary>
        public Vector3 backup;
        public DHClickableObject chest;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (!isFaded && canChange)
            {
                canChange = false;
                GetComponent<BoxCollider2D>().enabled = false;
                ghost.transform.position = new Vector3(277.16f, 5.43f, 0f);
                // CanChange runs after 2.7 s, longer than the 1 s fade, so a new click cannot
                // start a second fade while one is still running.
                Invoke("CanChange", 2.7f);
                ghost.gameObject.SetActive(true);

                DHSoundManager.Instance.Play(ghostScream);

                ghost.gameObject.transform.parent = null;

                StartCoroutine(fadeIn(true));

                isFaded = true;
            }

            else if (isFaded && canChange)
            {
                ghost.gameObject.transform.parent = null;
                ghost.transform.position = new Vector3(277.16f, 5.43f, 0f);

                canChange = false;
                GetComponent<BoxCollider2D>().enabled = false;

                Invoke("CanChange", 2.7f);

                StartCoroutine(fadeIn(false));

                isFaded = false;
            }
        }

        void Start()
        {
            fadeOnce = true;
            canChange = true;
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        IEnumerator fadeIn(bool FadeIn)
        {
            // Starting alpha for the fade-in. Starting from 0, alpha is 0.5 halfway through,
            // because 1 - (endTime - Time.time) grows from 0 to 1 over the second.
            float alpha = ghost.GetComponentInChildren<SpriteRenderer>().color.a;
            Color spriteColor = ghost.GetComponentInChildren<SpriteRenderer>().color;
            float count = 0;
            float endTime = Time.time + 1f;

            if (FadeIn == true)
            {
                ghost.GetComponent<DHCCinemaGhostHovering>().hover = true;
                StartCoroutine(ghost.GetComponent<DHCCinemaGhostHovering>().GhostHover(0));

                endTime = Time.time + 1f;
                while (Time.time <= endTime)
                {
                    ghost.GetComponentInChildren<SpriteRenderer>().color =
                        new Color(spriteColor.r, spriteColor.g, spriteColor.b,
                            Mathf.Lerp(alpha, 1f, 1f - (endTime - Time.time)));

                    yield return null;
                }

            }
            else
            {
                endTime = Time.time + 1f;
                while (Time.time <= endTime)
                {
                    // The fade-out sets white with an alpha equal to the time left, so 0.3 s
                    // before the end the alpha is 0.3, whatever tint the sprite had before.
                    ghost.GetComponentInChildren<SpriteRenderer>().color = new Vector4(1f, 1f, 1f, endTime - Time.time);
                    yield return null;
                }

                // The last loop frame can leave a small positive alpha, so zero is set explicitly.
                ghost.GetComponentInChildren<SpriteRenderer>().color = new Vector4(1f, 1f, 1f, 0f);

                if (chest.GetComponent<DHEToggleAnimation>().closed == false)
                {
                    chest.GetComponent<DHEToggleAnimation>().closed = true;
                    anim.Play("Close");
                }
                isFaded = false;
                // Clearing hover makes any running GhostHover loop exit on its next frame, so it
                // no longer overrides the return to backup.
                ghost.GetComponent<DHCCinemaGhostHovering>().hover = false;
                ghost.transform.position = backup;
                fadeOnce = true;
            }
        }

        void HandleBeforeSave()
        {
            // A save always starts a fade-out, which ends with the ghost at backup and isFaded
            // false, and it allows clicks again at once.
            StartCoroutine(fadeIn(false));
            canChange = true;
            GetComponent<BoxCollider2D>().enabled = true;
        }

        void CanChange()
        {
            // chest is read again from this object's DHClickableObject, so from the first unlock
            // on it replaces any inspector value.
            chest = GetComponent<DHClickableObject>();
            canChange = true;
            GetComponent<BoxCollider2D>().enabled = true;
        }
    }
}
