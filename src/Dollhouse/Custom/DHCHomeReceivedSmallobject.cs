/*
 * Shifts small draggables dropped into this object's socket toward one of four horizontal
 * positions, leaving the vertical position as it is. Objects wider than sizeLimit stay where the
 * socket put them, and a sizeLimit of zero or less turns the check off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
namespace Dollhouse.Custom
{
    public class DHCHomeReceivedSmallobject : DHMonoBehaviour
    {
        public Side moveTo;
        public float sizeLimit = 0.5f;


        private DHSocket mySocket;
        private Vector2 moveVector;

        // Use this for initialization
        IEnumerator Start()
        {
            // Without a socket nothing subscribes, and the component does nothing.
            if (null != (mySocket = GetComponent<DHSocket>()))
            {
                mySocket.OnReceivedObject += MySocket_OnReceivedObject;
            }
            yield return null;
        }

        private void MySocket_OnReceivedObject(object sender, DHDraggableObject draggable)
        {
            if (0 < sizeLimit)
            {
                Bounds bounds = draggable.Physics.DraggableCollider.bounds;
                // Width comes from the draggable collider's world bounds; for example, an item 0.6
                // wide with the default 0.5 limit is left in place.
                if (bounds.size.x > sizeLimit)
                {
                    return;
                }
            }

            switch (moveTo)
            {
                case Side.Left:
                    // Left puts the item's x at the socket's negative half-width plus the item's
                    // width: socket extents 2 and item width 0.5 give x = -1.5.
                    draggable.LocalPosition = new Vector2(-mySocket.Collider.bounds.extents.x + draggable.Physics.DraggableCollider.bounds.size.x, draggable.LocalPosition.y);
                    break;
                case Side.LeftCenter:
                    draggable.LocalPosition = new Vector2(-0.5f * mySocket.Collider.bounds.extents.x + draggable.Physics.DraggableCollider.bounds.size.x, draggable.LocalPosition.y);
                    break;
                case Side.RightCenter:
                    // The centre cases use half the socket's half-width, so the same numbers give
                    // -0.5 for LeftCenter and 0.5 for RightCenter.
                    draggable.LocalPosition = new Vector2(0.5f * mySocket.Collider.bounds.extents.x - draggable.Physics.DraggableCollider.bounds.size.x, draggable.LocalPosition.y);
                    break;
                case Side.Right:
                    draggable.LocalPosition = new Vector2(mySocket.Collider.bounds.extents.x - draggable.Physics.DraggableCollider.bounds.size.x, draggable.LocalPosition.y);
                    break;
            }
        }

        public enum Side
        {
            Left,
            LeftCenter,
            RightCenter,
            Right
        }
    }
}
