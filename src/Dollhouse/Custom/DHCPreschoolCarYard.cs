/*
 * While the object is held, keeps it on a horizontal rail between minX and maxX at its starting
 * height, and moves the container to the same x at the container's own starting height. It raises
 * the draggable's sorting order, faces the sprite in the direction of motion, and moves the
 * container's socket to its left or right local position. Start records the baseline heights and
 * the first lastPosition.
 */
using DG.Tweening;
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Custom
{
    public class DHCPreschoolCarYard : DHInteractive
    {

        public Transform maxX;
        public Transform minX;
        public Vector3 socketRightPosition;
        public Vector3 socketLeftPosition;
        public SpriteRenderer flipSprite;
        public Transform container;
        float defaultY;
        float contDefaultY;
        Vector3 lastPosition;
        float defaultZ;
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {

        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            DHSocket sok = container.GetComponentInChildren<DHSocket>();
            if (sok.NumOfChilds >= 0)
            {
                // Clamps x into the rail. For example, with minX at -2 and maxX at 3, a held x of
                // 4 becomes 3, and the y is reset to defaultY.
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, minX.position.x, maxX.position.x), defaultY, transform.position.z);
                GetObject<DHDraggableObject>().UpdateSorting(30001, default(SpriteLayer));
                container.position = new Vector3(Mathf.Clamp(transform.position.x, minX.position.x, maxX.position.x), contDefaultY, container.transform.position.z);
                // When x has not changed since the last hold frame, the facing and socket position
                // stay as they were.
                if (lastPosition.x < transform.position.x)
                {
                    flipSprite.flipX = true;
                    sok.LocalPosition = socketRightPosition;
                }
                else if (lastPosition.x > transform.position.x)
                {
                    flipSprite.flipX = false;
                    sok.LocalPosition = socketLeftPosition;
                }
                lastPosition = transform.position;
            }
        }

        void Start()
        {
            defaultY = transform.position.y;
            contDefaultY = container.transform.position.y;
            lastPosition = transform.position;
            defaultZ = transform.position.z;
        }
    }
}
