/*
 * Opens the eyes of the characters in two side sockets once enough jewels sit in this object's own
 * socket. jewelCounter rises for each object received and falls for each one removed. A character
 * dropped into the left or right socket has its eyes closed on arrival. Handlers are attached in
 * Start and detached in OnDestroy, with null checks on each socket.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;

    public class DHCMuseumPharaohWakeUp : DHMonoBehaviour {

        bool isSocketFull;
        public DHSocket leftSocket;
        public DHSocket rightSocket;
        public int jewelCounter;
        public int maxJewels;

        private void Start()
        {
            GetComponent<DHSocket>().OnReceivedObject += HandleSocketReceive;
            GetComponent<DHSocket>().OnRemovedObject += HandleRemovedObject;

            leftSocket.OnReceivedObject += HandleLeftSocketReceive;
            rightSocket.OnReceivedObject += HandleRightSocketReceive;

        }

        private void OnDestroy()
        {
            DHSocket ownSocket = GetComponent<DHSocket>();
            if (ownSocket != null)
            {
                ownSocket.OnReceivedObject -= HandleSocketReceive;
                ownSocket.OnRemovedObject -= HandleRemovedObject;
            }
            if (leftSocket != null)
                leftSocket.OnReceivedObject -= HandleLeftSocketReceive;
            if (rightSocket != null)
                rightSocket.OnReceivedObject -= HandleRightSocketReceive;
        }

        /// <summary>
        /// Left and right handlers close the eyes of the first DHECharacterController under their
        /// socket; the draggable argument is not used.
        /// </summary>
        private void HandleLeftSocketReceive(object sender, DHDraggableObject draggable)
        {
            leftSocket.GetComponentInChildren<DHECharacterController>().CloseCharacterEyes(true);
        }

        private void HandleRightSocketReceive(object sender, DHDraggableObject draggable)
        {
            rightSocket.GetComponentInChildren<DHECharacterController>().CloseCharacterEyes(true);
        }

        /// <summary>
        /// Eyes open only when the count lands exactly on maxJewels. With maxJewels 3, the third
        /// jewel opens them and a fourth makes 4 and does nothing. Removing a jewel to get back to
        /// 3 does not reopen them, because only receipts run this check. A socket with no character
        /// under it is skipped.
        /// </summary>
        private void HandleSocketReceive(object sender, DHDraggableObject draggable)
        {
            jewelCounter++;
            if (jewelCounter == maxJewels)
            {
                if (leftSocket.GetComponentInChildren<DHECharacterController>() != null)
                {
                    leftSocket.GetComponentInChildren<DHECharacterController>().visualData.OpenEyes();
                    leftSocket.GetComponentInChildren<DHECharacterController>().OpenCharacterEyes(false);
                }
                if (rightSocket.GetComponentInChildren<DHECharacterController>() != null)
                {
                    rightSocket.GetComponentInChildren<DHECharacterController>().visualData.OpenEyes();
                    rightSocket.GetComponentInChildren<DHECharacterController>().OpenCharacterEyes(false);
                }
            }
        }

        /// <summary>
        /// The count is not clamped, so it always equals receipts minus removals.
        /// </summary>
        private void HandleRemovedObject(object sender, DHDraggableObject draggable)
        {
            jewelCounter--;
        }

    }
}
