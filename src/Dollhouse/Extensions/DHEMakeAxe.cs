/*
 * Builds an axe from parts dropped into a socket, then swings it at wood it is held over.
 * HandleReceive counts the parts held by the socket's first two children. Once the count reaches
 * nrOfComponents it swaps in the axe sprite and hides the parts. After that, each hold frame
 * probes under targetPosition. Over unchopped wood that is not under a character, it starts one
 * ChoppingWood run and a repeating chop sound. Anything else, and pointer release, stops both and
 * resets the rotations. The hasBeenCalled flag keeps only one run going at a time.
 */
using Dollhouse.Core;
using UnityEngine;
using System.Collections;

namespace Dollhouse.Extensions
{
    public class DHEMakeAxe : DHMonoBehaviour
    {
        public Transform targetPosition;
        DHDraggableObject dho;
        public AudioClip axeOneShot;
        /// <summary>
        /// Part count needed to finish the axe; parts in the socket's first two children are added
        /// together for the comparison.
        /// </summary>
        public int nrOfComponents;
        public DHSocket sock;
        public Sprite axe;
        public SpriteRenderer axeSprite;
        public bool axeHasBeenMade;
        /// <summary>
        /// Set while a ChoppingWood run is active, so repeated hold frames don't start another.
        /// </summary>
        public bool hasBeenCalled;


        void Start()
        {
            // Handlers are attached once at Start and nothing here detaches them.
            sock.OnReceivedObject += HandleReceive;
            dho = GetComponent<DHDraggableObject>();
            dho.OnPointerHold += HoweringOver;
            dho.OnPointerUp += HandlePointerUp;
        }

        void HandlePointerUp(object sender, Vector2 pos)
        {
            // Releasing the pointer cancels a swing part way through and puts both the object and
            // its first child back to zero rotation.
            if(axeHasBeenMade)
            {
                StopAllCoroutines();
                CancelInvoke();
                hasBeenCalled = false;
                transform.localEulerAngles = Vector3.zero;
                transform.GetChild(0).localEulerAngles = Vector3.zero;
            }
        }

        void HandleReceive(object sender, DHDraggableObject dho)
        {
            // Each received part has its BoxCollider2D turned off as soon as it lands.
            dho.GetComponent<BoxCollider2D>().enabled = false;
            // Example with nrOfComponents 3: two parts in the first child and one in the second
            // give 3, so the axe is made.
            if (sock.transform.GetChild(0).GetComponent<DHSimpleSensitiveTarget>().NumOfChilds + sock.transform.GetChild(1).GetComponent<DHSimpleSensitiveTarget>().NumOfChilds >= nrOfComponents)
            {
                axeSprite.sprite = axe;
                axeHasBeenMade = true;
                // Every draggable under the socket is hidden, including the parts just counted.
                foreach (DHDraggableObject dh in sock.GetComponentsInChildren<DHDraggableObject>())
                {
                    dh.gameObject.SetActive(false);
                }
            }
        }

        void HoweringOver(object sender, Vector2 pos)
        {
            if (axeHasBeenMade)
            {
                // A zero-direction raycast is a point test at targetPosition on the L_INTERACTIVE
                // layer.
                RaycastHit2D hit = Physics2D.Raycast(this.targetPosition.transform.position, Vector2.zero, 1, LayerMask.GetMask("L_INTERACTIVE"));
                if (hit.transform)
                {
                    if (hit.transform.GetComponentInChildren<DHEChoppingWood>(true) != null)
                    {
                        // Wood under a character controller is skipped, as is wood already flagged
                        // as chopped.
                        if (!hit.transform.GetComponentInChildren<DHEChoppingWood>(true).hasBeenChoppped && hit.transform.GetComponentInParent<DHECharacterController>() == null)
                        {
                            if(!hasBeenCalled)
                            {
                                hasBeenCalled = true;
                                StartCoroutine(ChoppingWood(hit.transform));
                                // The first chop sound plays 0.2 s after the swing starts;
                                // PlaySound then reschedules itself.
                                Invoke("PlaySound", 0.2f);
                            }
                        }
                        else
                        {
                            // Each miss or ineligible hit cancels the sound loop and any swing,
                            // and resets both rotations so the axe comes to rest.
                            CancelInvoke();
                            StopAllCoroutines();
                            hasBeenCalled = false;
                            transform.localEulerAngles = Vector3.zero;
                            transform.GetChild(0).localEulerAngles = Vector3.zero;
                        }

                    }
                    else
                    {
                        hasBeenCalled = false;
                        CancelInvoke();
                        StopAllCoroutines();
                        transform.localEulerAngles = Vector3.zero;
                        transform.GetChild(0).localEulerAngles = Vector3.zero;
                    }
                }
                else
                {
                    hasBeenCalled = false;
                    CancelInvoke();
                    StopAllCoroutines();
                    transform.localEulerAngles = Vector3.zero;
                    transform.GetChild(0).localEulerAngles = Vector3.zero;
                }
            }
        }

        IEnumerator ChoppingWood(Transform temp)
        {
            // Three swings, each 0.2 s down to -90 degrees and 0.2 s back to 0, so a full run
            // takes about 1.2 s.
            for (int i = 0; i < 3; i++)
            {
                float endTime = Time.time + 0.2f;

                float currRotation = transform.GetChild(0).localEulerAngles.z;
                float endRotation = -90f;

                while (Time.time < endTime)
                {
                    // The fraction 1 - (endTime - Time.time) / 0.2 goes from 0 to 1 across the 0.2
                    // s window. The child's x and y come from the parent's own angles.
                    transform.GetChild(0).localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Mathf.Lerp(currRotation, endRotation, 1f - (endTime - Time.time) / 0.2f));
                    yield return null;
                }
                endTime = Time.time + 0.2f;
                // localEulerAngles reports -90 as 270. DeltaAngle turns it back into -90, so the
                // lerp to 0 swings back 90 degrees and not 270.
                currRotation = Mathf.DeltaAngle(0f, transform.GetChild(0).localEulerAngles.z);
                endRotation = 0f;


                while (Time.time < endTime)
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Mathf.Lerp(currRotation, endRotation, 1f - (endTime - Time.time) / 0.2f));
                    yield return null;
                }

                // Snaps to exactly zero, since the last frame of the lerp may stop short of it.
                transform.GetChild(0).localEulerAngles = Vector3.zero;
            }
            // The hidden wood pieces are moved up to the hit object's grandparent and shown, so
            // they stay visible after the hit object is hidden below.
            foreach (DHEChoppingWood dhc in temp.GetComponentsInChildren<DHEChoppingWood>(true))
            {
                dhc.transform.SetParent(temp.transform.parent.parent);
                dhc.gameObject.SetActive(true);
                dhc.hasBeenChoppped = true;
            }
            temp.gameObject.SetActive(false);
            hasBeenCalled = false;
            // Ends the PlaySound loop; with sounds at about 0.2, 0.6 and 1.0 s, the run ends
            // before a fourth.
            CancelInvoke();
        }

        /// <summary>
        /// Plays the chop sound and schedules itself again 0.4 s later, so it repeats until
        /// CancelInvoke is called.
        /// </summary>
        public void PlaySound()
        {
            DHSoundManager.Instance.Play(axeOneShot);
            Invoke("PlaySound", 0.4f);
        }
    }
}
