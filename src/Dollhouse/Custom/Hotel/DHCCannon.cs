/*
 * Drives a cannon that is aimed by dragging one clickable point and fired by clicking another.
 * Horizontal mouse movement during a hold builds up deltaX, which is clamped to the range minX to
 * maxX, and the negated value becomes the sprite rotation. A click starts a volley coroutine that
 * launches 3 to 6 randomly colored balls from point, and no new volley can start until the current
 * one ends. A looping move sound starts when the drag point is pressed. It stops on release, or
 * when the pointer stays still during a hold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCCannon : DHMonoBehaviour
    {
        public DHClickableObject dragPoint;
        public DHClickableObject clickPoint;
        public GameObject ball;
        public Transform point;
        public Color[] colors;
        public AudioClip moveSound;
        public AudioClip fireSound;
        public GameObject targets;
        DHSprites sprites;
        DHAudioController aud;
        public float maxX = 50;
        public float minX = -50;
        /// <summary>
        /// YFire clears this for the whole volley, so HandleClick cannot start a second volley that
        /// overlaps the first.
        /// </summary>
        bool canFire = true;
        /// <summary>
        /// This is the accumulated aim value. HandleHold clamps it between minX and maxX and
        /// applies its negation as the sprite rotation.
        /// </summary>
        float deltaX = -1;
        Vector2 prevPos = Vector2.zero;

        void Start()
        {
            sprites = GetComponentInChildren<DHSprites>();
            dragPoint.OnPointerHold += this.HandleHold;
            dragPoint.OnPointerUp += this.HandleUp;
            dragPoint.OnPointerDown += this.HandleDown;
            clickPoint.OnPointerUp += this.HandleClick;
            foreach (Collider2D child in targets.GetComponentsInChildren<Collider2D>())
                child.usedByEffector = true;
        }
        IEnumerator YFire()
        {
            canFire = false;
            // Random.Range with int bounds leaves out the upper bound, so a volley has 3 to 6
            // balls.
            int ballnum = Random.Range(3, 7);
            for (int i = 0; i < ballnum; i++)
            {
                var _ball = Instantiate(ball.gameObject);
                var cannonball = _ball.GetComponent<DHCCannonBall>();
                Dollhouse.Core.ManagerSingleton<DHSoundManager>.Instance.Play(fireSound);
                cannonball.Sprite.color = colors[UnityEngine.Random.Range(0, colors.Length)];
                cannonball.WorldPosition = point.transform.position;
                // The int range gives a speed from 10 to 14. This speed is taken along point's
                // local X axis and converted to a world direction.
                cannonball.RBody.velocity = point.TransformDirection(UnityEngine.Random.Range(10, 15), 0, 0);
                cannonball.RBody.isKinematic = false;
                yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
            }
            // The click collider is switched back on only after the last ball has been launched.
            clickPoint.SetCollider(true);
            canFire = true;
            yield return null;
        }
        void HandleUp(object sender, Vector2 position)
        {
            if (aud != null)
                aud.Stop();
        }
        void HandleDown(object sender, Vector2 position)
        {
            aud = DHSoundManager.Instance.Play(moveSound, 1f, 0, true);

        }

        void HandleClick(object sender, Vector2 position)
        {
            if (canFire)
                StartCoroutine(YFire());
        }
        void HandleHold(object sender, Vector2 position)
        {
            // Example: a Mouse X of 2 adds 10. If deltaX was 45, it becomes 55, and the checks
            // below clamp it to maxX, which is 50.
            deltaX +=  5 * Input.GetAxis("Mouse X");
            if (deltaX > maxX)
                deltaX = maxX;
            if (deltaX < minX)
                deltaX = minX;
            // The rotation is written only while the mouse actually moves sideways, so a still
            // hold keeps the current aim.
            if (Input.GetAxis("Mouse X") != 0)
                sprites.LocalRotation = -deltaX;
            if (prevPos != position)
            {
                // The loop sound restarts only when none is playing. Stopping and then moving
                // again resumes it without stacking copies.
                if (aud == null || (aud != null && !aud.IsPlaying))
                    aud = DHSoundManager.Instance.Play(moveSound, 1f, 0, true);
            }
            else
            {
                if (aud != null)
                    aud.Stop();
            }
            prevPos = position;
        }
    }
}
