/*
 * Slides a sarcophagus lid sideways by distance with a sound, announcing opening and closing
 * through two delegates. Each MovingAnimation, from a press or from another script, flips isOpened
 * and runs a two-second move. The lid's BoxCollider2D is off from the start of a move until a
 * close completes. Once open, the lid can therefore only be moved back by calling MovingAnimation
 * from elsewhere.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using UnityEngine;
    using System.Collections;

    public class DHCMuseumSarcophag : DHInteractive {

        public DHMonoBehaviour.Delegate OnOpening;
        public DHMonoBehaviour.Delegate OnClosing;

        public float distance;
        public bool isOpened;
        public AudioClip openCloseSound;

        Vector3 endPositionGlobal;
        bool isPlaying;

        private DHAudioController controller;

        protected override void Awake()
        {
            base.Awake();

        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            MovingAnimation();
        }

        public void MovingAnimation()
        {
            controller.Play();
            isOpened = !isOpened;
            StartCoroutine(LerpingSarcofag());
        }

        /// <summary>
        /// OnOpening fires as an opening move starts and OnClosing as a closing move ends. Opening
        /// subtracts distance from x and closing adds it. The fraction 1 − (endTime − t)/2 is 0.25
        /// half a second in, and the final assignment lands exactly on the target.
        /// </summary>
        private IEnumerator LerpingSarcofag()
        {
            GetComponent<BoxCollider2D>().enabled = false;
            var endTime = Time.time + 2f;

            if (isOpened && OnOpening != null)
            {
                OnOpening(this);
            }

            var currentPos = transform.position;
            var endPosition = Vector3.zero;
                if (isOpened)
                {
                    endPosition = currentPos - new Vector3(distance, 0, 0);
                }
                else
                {
                    endPosition = currentPos + new Vector3(distance, 0, 0);
                }
            endPositionGlobal = endPosition;
                while (Time.time < endTime)
                {
                    transform.position = (Vector3.Lerp(currentPos, endPosition, 1 - (endTime - Time.time) / 2));
                    yield return null;
                }
            transform.position = endPosition;

            if (!isOpened && OnClosing != null)
            {
                OnClosing(this);
            }

            if (!isOpened)
            {
                GetComponent<BoxCollider2D>().enabled = true;
            }
        }


        /// <summary>
        /// The sound controller is parented to this object's parent at its local origin, with z set
        /// to the camera's. A recorded destination other than Vector3.zero is reapplied, and the
        /// collider is enabled.
        /// </summary>
        private void Start()
        {
            controller = DHSoundManager.Instance.AllocForCustomUse(openCloseSound);
            controller.is3D = true;
            controller.transform.parent = transform.parent;
            controller.LocalPosition = Vector3.zero;
            controller.WorldPositionZ = DHGameManager.Instance.gameCamera.transform.position.z;

            if (endPositionGlobal != Vector3.zero)
            {
                transform.position = endPositionGlobal;
            }
            GetComponent<BoxCollider2D>().enabled = true;
        }


    }
}
