/*
 * Makes a draggable toy car drive itself sideways along the floor after it is placed or dropped.
 * Ground events call HandleDrop, which gets a target x from FindLeftPoint, caps it at the current
 * room's rightLimit, subtracts offsetX, and runs YMoveCar under a tag unique to this instance.
 * Picking the car up kills that tagged coroutine and stops the animation and looping sound, so
 * only one drive runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEToyCar : DHInteractive
    {

        #region Objects

        public DHEObjectAnimation anim;

        public AudioClip movingSound;
        #endregion
        #region SuperPrivate

        /// <summary>
        /// Pointer y at release; OnGroundDroped only drives the car if the collision's transform y
        /// is within 0.15 of it.
        /// </summary>
        float dropHeight;
        /// <summary>
        /// Half the box collider width minus its x offset, e.g. width 2 and offset 0.2 give 0.8;
        /// Start requires the draggable collider to be a BoxCollider2D.
        /// </summary>
        float offsetX;

        DHAudioController ac;

        #endregion
        #region Private

        #endregion
        #region MonoBehaviour
        void Start()
        {
            DHDraggableObject dho = GetObject<DHDraggableObject>();
            offsetX = (dho.Physics.DraggableCollider as BoxCollider2D).size.x / 2f - dho.Physics.DraggableCollider.offset.x;


            if (movingSound != null)
            {
                ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(movingSound, false, true, transform);
                ac.Loop = true;
                ac.LockZToCamera = true;
            }
        }

        #endregion
        #region Sound For Car
        void StartSound()
        {
            if (ac != null)
            {
                ac.Play();
            }
        }
        void StopSound()
        {
            if (ac != null)
            {
                ac.Stop();
            }
        }
        #endregion
        #region Logic
        void HandleDrop(Collider2D collision)
        {
            // Cancels any drive in progress before a new one may start.
            MovementEffects.Timing.KillCoroutines("toycar" + GetHashCode());
            if (collision.gameObject.layer == PhysicsLayer.L_FLOOR())
            {
                float left = FindLeftPoint(collision);
                if (left > ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.rightLimit)
                {
                    left = ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.rightLimit;
                }
                left -= offsetX;
                MovementEffects.Timing.RunCoroutine(YMoveCar(left), "toycar" + GetHashCode());
            }
        }

        #endregion
        #region Events

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            dropHeight = position.y;
        }
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);

            MovementEffects.Timing.KillCoroutines("toycar" + GetHashCode());
            StopAnimation();
        }
        protected override void OnGroundDroped(object sender, Collision2D collision)
        {
            base.OnGroundDroped(sender, collision);

            // Example: released at y 1.0, a landing at 1.1 passes and starts a drive, while one at
            // 1.3 does not.
            if (Mathf.Abs(collision.transform.position.y - dropHeight) <= .15f)
            {
                HandleDrop(collision.collider);
            }
        }
        protected override void OnGroundPlaced(object sender, Collider2D collision)
        {
            base.OnGroundPlaced(sender, collision);
            HandleDrop(collision);
        }
        #endregion
        #region Animation
        void PlayAnimation()
        {
            StartSound();
            if (anim != null)
            {
                anim.PlayAnimation(true);
            }
        }
        void StopAnimation()
        {

            StopSound();
            if (anim != null)
            {
                anim.StopAnimation(true);
                anim.ResetAnimation(true);
            }
        }
        #endregion

        float FindLeftPoint(Collider2D coll)
        {
            Vector2 point = WorldPosition;

            bool isPoly = false;
            // Non-polygon colliders use the right edge of their bounds. Polygons are stepped right
            // in 0.25 units from the car's position until the point leaves the shape. If the car's
            // own position is already outside the polygon, that x is returned unchanged.
            if (coll.GetType() == typeof(PolygonCollider2D))
            {
                isPoly = true;
            }
            if (!isPoly)
            {
                Bounds bx = coll.bounds;
                point = bx.max;
                return point.x;
            }
            PolygonCollider2D poly = coll as PolygonCollider2D;
            while (poly.OverlapPoint(point))
            {
                point += new Vector2(.25f, 0f);
            }
            return point.x;

        }
        #region Coroutines
        IEnumerator<float> YMoveCar(float x)
        {
            float count = 0.0f;
            PlayAnimation();
            DHDraggableObject dho = GetObject<DHDraggableObject>();

            float startX = dho.WorldPositionX;

            // Travel time is len / 2 seconds, because count grows by 2 * deltaTime / len each
            // frame; e.g. 3 units take 1.5 s. A zero distance becomes 0.1 so the division is
            // defined.
            float len = Mathf.Abs(x - startX);
            if (len == 0f)
            {
                len = 0.1f;
            }

            while (count < 1f)
            {
                //2 is speed
                count = Mathf.Clamp(count + (Time.deltaTime * 2f) / len, 0f, 1f);
                dho.WorldPositionX = Mathf.Lerp(startX, x, count);
                yield return 0f;
            }
            StopAnimation();
        }

        #endregion
    }
}
