/*
 * Adjusts how a lance sits in a character's hands; shields and armor do nothing in this class.
 * While a lance hovers over a socket on a sitting character, the hand socket's rotation is copied
 * into the draggable's first or second socket tag, chosen by tag name. Over any other socket both
 * tags are set to 90. ChangeRotation and ChangeRotationBack set the object's own z rotation
 * directly to the matching hand's value, or back to 90.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEArmory : DHInteractive
    {
        public enum ArmoryType { armor, shield, lance };
        public ArmoryType itemType;
        public DHSocketTag leftHand;
        public DHSocketTag rightHand;

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (itemType == ArmoryType.lance)
            {
                // The else branch covers both sockets with no character and characters that are
                // not sitting. socketTags must hold at least two entries.
                if (socket.GetComponentInParent<DHECharacterController>() != null && socket.GetComponentInParent<DHECharacterController>().charState == CharState.Sitting)
                {
                    // Hands are matched by socket tag name, with index 0 for the left hand and
                    // index 1 for the right hand.
                    if (socket.socketTag.name == leftHand.socketTag.name)
                    {
                        transform.GetComponent<DHDraggableObject>().socketTags[0].rotate = leftHand.rotate;

                    }
                    if (socket.socketTag.name == rightHand.socketTag.name)
                    {
                        transform.GetComponent<DHDraggableObject>().socketTags[1].rotate = rightHand.rotate;

                    }
                }
                else
                {
                    transform.GetComponent<DHDraggableObject>().socketTags[1].rotate = 90;
                    transform.GetComponent<DHDraggableObject>().socketTags[0].rotate = 90;
                }
            }
        }

        /// <summary>
        /// Unlike the hover handler, this does not check whether the character is sitting, only
        /// that the socket belongs to one.
        /// </summary>
        public void ChangeRotation(DHSocket socket)
        {
            if (itemType == ArmoryType.lance)
            {
                if (socket.GetComponentInParent<DHECharacterController>() != null)
                {
                    if (socket.socketTag.name == leftHand.socketTag.name)
                    {
                        transform.GetComponent<DHDraggableObject>().transform.localEulerAngles = new Vector3(0, 0, leftHand.rotate);

                    }
                    if (socket.socketTag.name == rightHand.socketTag.name)
                    {
                        transform.GetComponent<DHDraggableObject>().transform.localEulerAngles = new Vector3(0, 0, rightHand.rotate);

                    }
                }
            }
        }

        public void ChangeRotationBack(DHSocket socket)
        {

            if (itemType == ArmoryType.lance)
            {
                if (socket.GetComponentInParent<DHECharacterController>() != null)
                {
                    transform.GetComponent<DHDraggableObject>().transform.localEulerAngles = new Vector3(0, 0, 90);
                }
            }
        }

    }
}
