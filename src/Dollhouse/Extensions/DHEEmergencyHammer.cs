/*
 * Lets the player hold a hammer over a breakable fire box to play a three-strike breaking
 * animation, and resets the hammer whenever the hold stops being valid. Each frame of a hold,
 * OnPointerHold casts a short ray downward and checks the fire box's side and distance. The first
 * valid frame starts the StartBreaking coroutine, and the alreadyCalled flag keeps later frames
 * from starting it again. Any invalid frame, a pointer release or a save stops the coroutine and
 * puts the sprite back at the rest rotation saved in Start.
 */
#pragma warning disable 0219

using System.Collections;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	public class DHEEmergencyHammer : DHInteractive
    {
        /// <summary>
        /// Played on the first two strikes only, positioned at this transform; breakGlass plays on
        /// the third strike.
        /// </summary>
        public AudioClip             hitGlass;
        public AudioClip             breakGlass;

        /// <summary>
        /// Degrees added to the sprite's local Z angle on each forward swing, then removed on the
        /// return swing.
        /// </summary>
        public float                rotateZ;

        /// <summary>
        /// Rest rotation of the child sprite, captured in Start. Every reset path restores it.
        /// </summary>
        private Vector3             currentRot;

        /// <summary>
        /// Keeps the per-frame hold callback from starting more than one breaking sequence. Every
        /// reset clears it so that the next valid hold can start again.
        /// </summary>
        private bool                alreadyCalled;

        private Vector3 defaultRotation;

        /// <summary>
        /// A release always cancels the sequence. The rotation is restored only when the hammer is
        /// not under a DHSocket.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            alreadyCalled = false;

            StopAllCoroutines();

            if(GetComponentInParent<DHSocket>() == null)
            {
                GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles= currentRot;
            }
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // Casts 1 world unit straight down from LocalPosition and hits only colliders on the
            // L_INTERACTIVE layer.
            RaycastHit2D hit = Physics2D.Raycast(LocalPosition, Vector2.down, 1f, LayerMask.GetMask(new string[] { "L_INTERACTIVE" }));
            
            if(hit.transform != null)
            {
                if(hit.transform.GetComponent<DHEFireBox>() != null && hit.transform.GetComponent<DHEFireBox>().canBreak)
                {
                    // The fire box must be to the left and less than 2 units away horizontally. A
                    // dx of -1.5 starts breaking, while -2.5 or +0.5 resets the hammer.
                    if (hit.transform.position.x - transform.position.x < 0)
                    {
                        if (hit.transform.position.x - transform.position.x > -2)
                        {
                            if (!alreadyCalled)
                            {
                                StartCoroutine(StartBreaking(hit.transform.GetComponent<DHEFireBox>()));
                                alreadyCalled = true;
                            }
                        }
                        else
                        {
                            alreadyCalled = false;

                            StopAllCoroutines();

                            GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = currentRot;
                        }
                    }
                    else
                    {
                        alreadyCalled = false;

                        StopAllCoroutines();

                        GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = currentRot;
                    }
                }
                else
                {
                    alreadyCalled = false;

                    StopAllCoroutines();

                    GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = currentRot;
                }
            }
            else
            {
                alreadyCalled = false;

                StopAllCoroutines();

                GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = currentRot;
            }
            
        }

        /// <summary>
        /// The rest rotation is read before any swing can change it. The save hook is removed again
        /// in OnDestroy.
        /// </summary>
        private void Start()
        {
            currentRot = GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles;

            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
        }

        private IEnumerator StartBreaking(DHEFireBox fireBox)
        {
            // This half-second delay means a hold shorter than 0.5 s is cancelled before any swing
            // happens.
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < 3; i++)
            {
                // Each of the three strikes is a 0.3 s forward swing, an impact, and then a 0.5 s
                // return swing.
                float endTime = Time.time + 0.3f;

                Vector3 currentRotation = GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles;

                Vector3 lastRotation = currentRotation + new Vector3(0, 0, rotateZ);

                while (Time.time < endTime)
                {
                    // The blend factor grows from 0 to 1 over the swing. For example, 0.15 s in,
                    // it is 1 - (0.15 / 0.3) = 0.5.
                    transform.GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = Vector3.Slerp(currentRotation, lastRotation, 1 - ((endTime - Time.time) / 0.3f));

                    yield return null;
                }

                // Snaps to the exact end angle, because the last frame of the loop usually stops
                // short of 1.
                transform.GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = lastRotation;

                // Toggles the window at each impact, and once more after the loop, so a full
                // sequence makes four calls.
                fireBox.ChangeWindowState();

                if(i < 2)
                {
                    print("hit");

                    ManagerSingleton<DHSoundManager>.Instance.Play(hitGlass, 1f, 0f, false, false, transform);
                }
                if(i == 2)
                {
                    ManagerSingleton<DHSoundManager>.Instance.Play(breakGlass);
                }

                endTime = Time.time + 0.5f;
                currentRotation = GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles;
                // The return swing starts from wherever the forward swing ended and subtracts the
                // same rotateZ.
                lastRotation = currentRotation - new Vector3(0, 0, rotateZ);

                while (Time.time < endTime)
                {
                    transform.GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = Vector3.Slerp(currentRotation, lastRotation, 1 - ((endTime - Time.time) / 0.5f));

                    yield return null;
                }

                transform.GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = lastRotation;
            }

            // Snaps back to the saved rest rotation after all three strikes.
            transform.GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = currentRot;

            fireBox.ChangeWindowState();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }

        /// <summary>
        /// Cancels a sequence in progress before the game saves, so that the sprite is stored at
        /// its rest rotation.
        /// </summary>
        private void HandleBeforeSave()
        {
            if (alreadyCalled)
            {
                GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = currentRot;

                alreadyCalled = false;

                StopAllCoroutines();
            }
        }
	}
}
