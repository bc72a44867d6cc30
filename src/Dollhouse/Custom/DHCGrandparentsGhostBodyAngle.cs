/*
 * Turns the object each frame to face along its line of movement, using the change in world
 * position since the previous frame.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using Dollhouse.Custom.Grandparents;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCGrandparentsGhostBodyAngle : MonoBehaviour
    {
        private void Start()
        {
            this.lastPosition = base.transform.position;
        }

        private void Update()
        {
            // The delta is old minus new, so the angle points back toward where the object came
            // from; moving right by 1 gives deltaX -1 and an angle of 180.
            this.deltaX = this.lastPosition.x - base.transform.position.x;
            this.deltaY = this.lastPosition.y - base.transform.position.y;
            float z = Mathf.Rad2Deg * Mathf.Atan2(this.deltaY, this.deltaX);
            this.lastPosition = base.transform.position;
            // A frame without movement keeps the last rotation instead of snapping to the zero
            // angle that Atan2(0, 0) returns.
            if (this.deltaX != 0f || this.deltaY != 0f)
            {
                base.transform.localEulerAngles = new Vector3(0f, 0f, z);
            }
        }

        private Vector3 lastPosition;

        private float deltaY;

        private float deltaX;
    }
}
