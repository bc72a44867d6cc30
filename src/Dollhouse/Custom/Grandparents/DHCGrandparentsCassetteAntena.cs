/*
 * Antenna that the user rotates by dragging; it turns to point at the pointer, clamped between two
 * angles.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsCassetteAntena : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            Vector2 toPointer = ((DHClickableObject)sender).PointerPosition - (Vector2)this.rotateThis.position;
            // Atan2(x, y) measures clockwise from straight up, and negating it gives Unity's
            // counterclockwise z; a pointer directly right of the pivot gives Atan2(1, 0) = 90, so
            // the angle is -90. Results fall in -180..180, so the limits are compared on that
            // range.
            float angle = -Mathf.Rad2Deg * Mathf.Atan2(toPointer.x, toPointer.y);
            if (angle < this.minimumAngle)
            {
                angle = this.minimumAngle;
            }
            else if (angle > this.maximumAngle)
            {
                angle = this.maximumAngle;
            }
            this.rotateThis.localEulerAngles = new Vector3(0f, 0f, angle);
        }

        private void Start()
        {
        }

        public Transform rotateThis;

        public float minimumAngle;

        public float maximumAngle;
    }
}
