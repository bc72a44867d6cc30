/*
 * Wobbles the pharaoh head for six seconds per press. While a wobble runs, isPlaying and the
 * disabled BoxCollider2D keep a press from starting another. Before a save the coroutine is
 * stopped, the flag cleared, the collider enabled and the rotation set to zero.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;
    using System.Collections;

    public class DHCMuseumPharaohHead : DHInteractive {

        public bool isPlaying;

        private void Start()
        {
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            if (!isPlaying)
            {
                print("123123");
                isPlaying = true;
                StartCoroutine(MoveHead());
            }
        }

        /// <summary>
        /// counter grows by half of deltaTime per frame, so it reaches 1 after two seconds and the
        /// start angles have blended fully into (0, 0, 1). That vector is scaled by 25·sin((t −
        /// endTime)·π), a two-second swing repeated three times. Half a second before the end the
        /// factor is −25.
        /// </summary>
        private IEnumerator MoveHead()
        {
            var currentRot = transform.localEulerAngles;
            var endTime = Time.time + 6;
            GetComponent<BoxCollider2D>().enabled = false;
            float counter = 0;
           
            while (Time.time < endTime)
            {
                counter = Mathf.Clamp(counter + Time.deltaTime * .5f, 0, 1);
                transform.localEulerAngles = Vector3.Lerp(currentRot, Vector3.forward, counter) * (Mathf.Sin((Time.time - endTime) * Mathf.PI) * 25);

                yield return null;
            }

            transform.localEulerAngles = currentRot;
            GetComponent<BoxCollider2D>().enabled = true;
            isPlaying = false;
        }

        private void HandleBeforeSave()
        {
            StopAllCoroutines();
            isPlaying = false;
            GetComponent<BoxCollider2D>().enabled = true;
            transform.localEulerAngles = Vector3.zero;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;

        }
    }
}
