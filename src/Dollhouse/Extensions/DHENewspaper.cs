/*
 * Shows one of three child objects for a newspaper: inHand for the right or left hand tags,
 * inAccessories for the accessories tag, and lying otherwise. Hovering over a socket shows the
 * matching look. Leaving a hovered socket, or being released outside any socket, returns it to
 * lying. Being received into one of these sockets, or removed from one, sets the matching look and
 * rebuilds the drag and support colliders.
 */
using Dollhouse.Core;
using UnityEngine;
namespace Dollhouse.Extensions
{
    public class DHENewspaper : DHInteractive
    {
        /// <summary>
        /// Only the socketTag.name of these fields is used, so sockets match by tag name, not by
        /// reference.
        /// </summary>
        public DHSocketTag inHandRightSock;
        public DHSocketTag inHandLeftSock;
        public DHSocketTag inAccessoriesSock;
        public GameObject lying;
        public GameObject inHand;
        public GameObject inAccessories;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // A release inside a socket keeps the look set by OnOverSocketRecieve; only a
            // newspaper with no DHSocket above it lies down.
            if (GetComponentInParent<DHSocket>() == null)
            {
                lying.SetActive(true);
                inHand.SetActive(false);
                inAccessories.SetActive(false);
                GetComponent<DHPhysics>().UpdateDragCollider(true, true);
                GetComponent<DHPhysics>().UpdateSupportCollider();
            }

        }

        /// <summary>
        /// This empty override skips the base pointer-down handling.
        /// </summary>
        protected override void OnPointerDown(object sender, Vector2 postition)
        {

        }
        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            base.OnOverSocketEnter(sender, socket);
            if (socket.socketTag.name == inHandRightSock.socketTag.name || socket.socketTag.name == inHandLeftSock.socketTag.name)
            {
                inHand.SetActive(true);
                lying.SetActive(false);
                inAccessories.SetActive(false);
            }
            else if (socket.socketTag.name == inAccessoriesSock.socketTag.name)
            {
                inAccessories.SetActive(true);
                inHand.SetActive(false);
                lying.SetActive(false);
            }
            else
            {
                inAccessories.SetActive(false);
                inHand.SetActive(false);
                lying.SetActive(true);
            }
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            // Unlike the hover handler, an unmatched tag leaves all three children as they are.
            // The colliders are still rebuilt for every received socket, after the children have
            // been switched.
            if (socket.socketTag.name == inHandRightSock.socketTag.name || socket.socketTag.name == inHandLeftSock.socketTag.name)
            {
                inHand.SetActive(true);
                lying.SetActive(false);
                inAccessories.SetActive(false);
            }
            if (socket.socketTag.name == inAccessoriesSock.socketTag.name)
            {
                inAccessories.SetActive(true);
                inHand.SetActive(false);
                lying.SetActive(false);
            }
            GetComponent<DHPhysics>().UpdateDragCollider(true, true);
            GetComponent<DHPhysics>().UpdateSupportCollider();
        }
        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);
            // Only removal from the three known sockets resets the look to lying and rebuilds the
            // colliders; other sockets leave the current look.
            if (socket.socketTag.name == inHandRightSock.socketTag.name || socket.socketTag.name == inHandLeftSock.socketTag.name || socket.socketTag.name == inAccessoriesSock.socketTag.name)
            {
                lying.SetActive(true);
                inHand.SetActive(false);
                inAccessories.SetActive(false);
                GetComponent<DHPhysics>().UpdateDragCollider(true, true);
                GetComponent<DHPhysics>().UpdateSupportCollider();

            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            // Leaving any hovered socket resets the look to lying whatever its tag. The braces
            // form a plain block, not a condition.
            base.OnOverSocketExit(sender, socket);
            {
                lying.SetActive(true);
                inHand.SetActive(false);
                inAccessories.SetActive(false);
            }
        }
    }
}
