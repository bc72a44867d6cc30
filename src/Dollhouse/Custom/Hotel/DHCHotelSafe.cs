/*
 * A socket on the same object that accepts only objects whose name contains "Money", "money",
 * "Cash" or "cash". It centres each received object horizontally by setting its local X to zero.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCHotelSafe : MonoBehaviour
	{
		DHSocket socket;

		void Start()
		{
			socket = GetComponent<DHSocket>();
			socket.draggableIgnoreInterogations += IgnoreDraggable;
			socket.OnReceivedObject += HandleRecieve;
		}
		void OnDestroy()
		{
			if (socket != null) {
				socket.draggableIgnoreInterogations -= IgnoreDraggable;
				socket.OnReceivedObject -= HandleRecieve;
			}
		}
		void HandleRecieve(object sender, DHDraggableObject dho)
		{
			dho.LocalPositionX = 0f;
		}

		bool IgnoreDraggable(DHDraggableObject dho, Vector2 pos)
		{
			// False means the object is not ignored, so the socket may take it.
			if (dho.gameObject.name.Contains("Money") || dho.name.Contains("Cash") || dho.name.Contains("cash") || dho.name.Contains("money")) {
				return false;
			}
			return true;
		}
	}
}
