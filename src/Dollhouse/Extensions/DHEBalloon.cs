/*
 * On release, if the balloon is not inside any socket up its parent chain, it is handed to
 * whichSocket, so dropping it away from a socket sends it back there.
 */
using Dollhouse.Core;
using UnityEngine;
namespace Dollhouse.Extensions
{
    public class DHEBalloon : DHInteractive
    {
        public DHSocket whichSocket;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            DHDraggableObject dho = GetObject<DHDraggableObject>();
            if (GetComponentInParent<DHSocket>() == null)
            {
                whichSocket.Receive(dho);
            }
        }
    }
}
