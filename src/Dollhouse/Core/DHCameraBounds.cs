/*
 * Sits on the game camera. Rect is the part of the world the camera shows, read from the
 * viewport's corners, so it follows the camera as it slides between rooms. Shake jolts the camera
 * for a moment and leaves it where it was.
 */
using System.Collections;
using UnityEngine;

namespace Dollhouse.Core
{
    public class DHCameraBounds : MonoSingleton<DHCameraBounds>
    {
        private const float ShakeTime = 0.3f;
        private const float ShakeStrength = 0.1f;

        private Camera gameCamera;

        private Vector3 shakeOffset;

        private Coroutine shaking;

        public Camera GameCamera
        {
            get
            {
                if (this.gameCamera == null)
                {
                    this.gameCamera = GetComponent<Camera>();
                }

                return this.gameCamera;
            }
        }

        /// <summary>
        /// The visible world rectangle, by its centre and size.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                Vector3 min = this.GameCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
                Vector3 max = this.GameCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
                return new Rectangle((min.x + max.x) / 2f, (min.y + max.y) / 2f, max.x - min.x, max.y - min.y);
            }
        }

        public void Shake()
        {
            if (this.shaking != null)
            {
                StopCoroutine(this.shaking);
            }

            this.shaking = StartCoroutine(this.YShake());
        }

        /// <summary>
        /// Each frame takes back the last offset before it adds a smaller new one, so the camera
        /// may keep moving meanwhile and ends exactly where it would be without the shake.
        /// </summary>
        private IEnumerator YShake()
        {
            for (float t = 0f; t < ShakeTime; t += Time.deltaTime)
            {
                float strength = ShakeStrength * (1f - t / ShakeTime);
                Vector3 offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
                transform.position += offset - this.shakeOffset;
                this.shakeOffset = offset;
                yield return null;
            }

            transform.position -= this.shakeOffset;
            this.shakeOffset = Vector3.zero;
            this.shaking = null;
        }
    }
}
