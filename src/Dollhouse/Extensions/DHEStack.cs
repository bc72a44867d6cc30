/*
 * Lays out the objects in its DHSocket as a vertical stack. Each received object is raised by yPos
 * per position below it, the previous top stops being simulated, and any sockets inside the new
 * object are switched off. The socket's own collider closes once socketSize objects are in and
 * reopens when the count drops below that. Removal undoes these steps and reactivates the new top
 * object.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEStack : DHMonoBehaviour
    {
        public float yPos = 0.1f;
        public int socketSize = 5;

        float ymin;

        DHSocket socket;

        #region PROPS
        public DHSocket Socket { get { return socket; } }
        #endregion

        void Awake()
        {
            socket = GetComponent<DHSocket>();
            ymin = socket.Collider.bounds.center.y - socket.Collider.bounds.min.y;

            socket.OnReceivedObject += HandleOnRecieve;
            socket.OnRemovedObject += HandleOnRemove;
        }

        void HandleOnRecieve(object sender, DHDraggableObject dho)
        {
            //dho that has recieved, so
            //remove active on the last one
            if (socket.Count > 1)
            {
                // Count already includes the new object, so Count - 2 is the previous top; with 3
                // objects, index 1 is frozen.
                socket.DraggablesList[socket.Count - 2].Physics.Rigidbody2D.simulated = false;
            }
            //the rest 

            foreach (DHSocket s in dho.GetComponentsInChildren<DHSocket>())
            {
                s.SetCollider(false);
            }

            // The first object sits at 0, the second at yPos (0.1 by default) and the third at
            // 0.2.
            dho.LocalPositionY = (socket.Count - 1) * yPos;

            if (socket.Count >= socketSize)
            {
                // With the default of 5, the socket collider is off once five objects are in.
                socket.SetCollider(false);
            }

        }

        void HandleOnRemove(object sender, DHDraggableObject dho)
        {
            //dho that was removed so
            //activate the old last one

            if (socket.Count > 0)
            {
                // After a removal, Count - 1 is the new top, and its physics is turned back on.
                socket.DraggablesList[socket.Count - 1].Physics.Rigidbody2D.simulated = true;
            }

            foreach (DHSocket s in dho.GetComponentsInChildren<DHSocket>())
            {
                s.SetCollider(true);
            }

            // The collider reopens as soon as the count drops below socketSize.
            if (socket.Count < socketSize)
            {
                socket.SetCollider(true);
            }
        }
    }
}
