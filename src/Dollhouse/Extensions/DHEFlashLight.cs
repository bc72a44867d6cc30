/*
 * Shows the light sprite while the torch sits in a socket whose tag name matches either the left
 * or the right hand tag, and hides it when the torch is removed from such a socket. Tags are
 * compared by name, not by reference.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEFlashLight : DHInteractive
    {
        public DHSocketTag leftHand;
        public DHSocketTag rightHand;

        public SpriteRenderer lightSprite;

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (socket.socketTag.name == leftHand.socketTag.name || socket.socketTag.name == rightHand.socketTag.name )
            {
                lightSprite.enabled = true;
            }
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);
            if (socket.socketTag.name == leftHand.socketTag.name || socket.socketTag.name == rightHand.socketTag.name)
            {
                lightSprite.enabled = false;
            }
        }
    }
}
