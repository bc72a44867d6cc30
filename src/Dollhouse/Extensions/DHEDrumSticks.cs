/*
 * Lets drum sticks switch on the drum of the character they belong to. When the sticks start under
 * a character or land on one of its sockets, that character's DHEDrum gets PlayMusic. When sticks
 * are removed from a character's socket, the drum is stopped only if CheckNrOfDrumSticks counts a
 * single DHEDrumSticks under that character.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    /// <summary>
	///     Class for Using and interacting with drum sticks.
	/// </summary>
    public class DHEDrumSticks : DHInteractive
    {
        private void Start()
        {
            if (GetComponentInParent<DHECharacterController>()!=null)
            {
                if (GetComponentInParent<DHECharacterController>().GetComponentInChildren<DHEDrum>() != null)
                {
                    GetComponentInParent<DHECharacterController>().GetComponentInChildren<DHEDrum>().PlayMusic();
                }
            }
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (socket.GetComponentInParent<DHECharacterController>() != null)
            {
                if (socket.GetComponentInParent<DHECharacterController>().GetComponentInChildren<DHEDrum>() != null)
                {
                    socket.GetComponentInParent<DHECharacterController>().GetComponentInChildren<DHEDrum>().PlayMusic();
                }
            }
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);
            if (socket.GetComponentInParent<DHECharacterController>() != null)
            {
                if (socket.GetComponentInParent<DHECharacterController>().GetComponentInChildren<DHEDrum>() != null)
                {
                    // If two or more DHEDrumSticks are found under the character, the drum keeps
                    // playing; with exactly one it stops, and with zero nothing happens.
                    if (CheckNrOfDrumSticks(socket)==1)
                    {
                        socket.GetComponentInParent<DHECharacterController>().GetComponentInChildren<DHEDrum>().StopMusic();
                    }
                }
            }
        }

        private int CheckNrOfDrumSticks(DHSocket sock)
        {

            int numberOfDrumSticks = 0;

            // The search starts from the character controller, so every active DHEDrumSticks under
            // that character is counted, and the loop's result equals the array length.
            DHEDrumSticks[] drumSticks = sock.GetComponentInParent<DHECharacterController>().GetComponentsInChildren<DHEDrumSticks>();

            foreach (DHEDrumSticks stick in drumSticks)
            {
                numberOfDrumSticks += 1;
            }

            return numberOfDrumSticks;

        }
    }
}
