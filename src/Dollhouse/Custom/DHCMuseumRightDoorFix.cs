/*
 * Animates a door by switching through frame objects 0.1 s apart, paired with another door of the
 * same type. Each press flips isOpen, stops any frame run in progress and starts one toward the
 * last frame or back to frame 0. curr holds the shown frame across runs, so a reversal mid-way
 * continues from where it was.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;
    using System.Collections;

    public class DHCMuseumRightDoorFix : DHInteractive {

        public DHCMuseumRightDoorFix otherDoor;
        public GameObject[] doorGameobjects;
        public bool isOpen;
        public int curr;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            isOpen = !isOpen;

            if (isOpen)
            {
                StopAllCoroutines();
                StartCoroutine(ChangeGameObjectsForward());
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(ChangeGameObjectBackward());
            }

        }

        /// <summary>
        /// With four frames and curr 0, frames 0 to 3 appear in turn over about 0.4 s. After the
        /// last frame, the other door's child BoxCollider2Ds are enabled, excluding the one on the
        /// other door itself.
        /// </summary>
        private IEnumerator ChangeGameObjectsForward()
        {
            doorGameobjects[curr].SetActive(true);
            yield return new WaitForSeconds(.1f);

            while (curr < doorGameobjects.Length - 1)
            {
                doorGameobjects[curr].SetActive(false);
                curr++;
                doorGameobjects[curr].SetActive(true);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var col in otherDoor.GetComponentsInChildren<BoxCollider2D>())
            {
                if (col != otherDoor.GetComponent<BoxCollider2D>())
                {
                    col.enabled = true;
                }
            }
        }

        /// <summary>
        /// The other door's child colliders are switched off before any frame changes.
        /// </summary>
        private IEnumerator ChangeGameObjectBackward()
        {
            foreach (var col in otherDoor.GetComponentsInChildren<BoxCollider2D>())
            {
                if (col != otherDoor.GetComponent<BoxCollider2D>())
                {
                    col.enabled = false;
                }
            }
            doorGameobjects[curr].SetActive(true);
            yield return new WaitForSeconds(.1f);
            while (curr > 0)
            {
                doorGameobjects[curr].SetActive(false);
                curr--;
                doorGameobjects[curr].SetActive(true);
                yield return new WaitForSeconds(.1f);
            }
        }
    }
}
