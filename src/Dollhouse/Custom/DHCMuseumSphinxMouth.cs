/*
 * Swings the sphinx's mouth open or shut over one second per press, and shows the jewel socket
 * only while the mouth is open. The child PolygonCollider2D is off during the swing.
 * endRotationGlobal keeps the target, so before a save the coroutine can be stopped and the mouth,
 * collider and socket set straight to their final state. Start hides the socket when the mouth
 * starts closed.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;
    using System.Collections;

    public class DHCMuseumSphinxMouth : DHInteractive {

        public DHSocket jewelSocket;
        public AudioClip mothOpenSound;
        public float rotate;
        public bool isOpened;

        private Vector3 endRotationGlobal;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            isOpened = !isOpened;
            StartCoroutine(RotateMouth());
        }

        /// <summary>
        /// Opening targets z = −rotate and closing targets z = 0. LerpAngle takes the shorter way
        /// round, which matters because localEulerAngles reads back in 0–360. With rotate 20, the
        /// open mouth reads 340, and closing goes from 340 to 360 rather than back through 180.
        /// </summary>
        private IEnumerator RotateMouth()
        {
            GetComponentInChildren<PolygonCollider2D>().enabled = false;
            var endTime = Time.time + 1;
            bool hasBeenCalled = false;

            var currentRotation = transform.localEulerAngles;
            var endRotation = Vector3.zero;

            if (isOpened)
            {
                endRotation = new Vector3(0, 0, -rotate);
            }
            else
            {
                endRotation = new Vector3(0, 0, 0);
            }

            DHSoundManager.Instance.Play(mothOpenSound, 1, 0, false, true, transform);

            endRotationGlobal = endRotation;
            while (Time.time < endTime)
            {
                // The socket is switched once, in the last half second, so it appears or vanishes
                // partway through the swing.
                if (Time.time > endTime - .5f && !hasBeenCalled)
                {
                    hasBeenCalled = true;

                    if (isOpened)
                        jewelSocket.gameObject.SetActive(true);
                    else
                        jewelSocket.gameObject.SetActive(false);
                }
               transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Mathf.LerpAngle(currentRotation.z, endRotation.z, 1 - (endTime - Time.time) / 1));

                yield return null;

            }

            // Only a close snaps all three angles to zero at the end. An open keeps its last
            // lerped frame, which may stop slightly short of the target.
            if (!isOpened)
            {
                transform.localEulerAngles = Vector3.zero;
                endRotationGlobal = Vector3.zero;
            }
            GetComponentInChildren<PolygonCollider2D>().enabled = true;
        }

        private void Start()
        {
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;

            if (!isOpened)
            {
                jewelSocket.gameObject.SetActive(false);
            }
        }

        private void HandleBeforeSave()
        {
            StopAllCoroutines();
            transform.localEulerAngles = endRotationGlobal;
            GetComponentInChildren<PolygonCollider2D>().enabled = true;

            jewelSocket.gameObject.SetActive(isOpened);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;

        }
    }
}
