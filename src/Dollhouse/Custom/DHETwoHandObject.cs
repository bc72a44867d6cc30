/*
 * Makes an interactive object take up both hands of a character. When it lands in one hand socket,
 * the other hand's collider is turned off and that socket is emptied. When it is removed, the
 * other hand's collider is turned back on. Sockets with no DHECharacterController above them are
 * ignored after the base handling runs.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
	public class DHETwoHandObject: DHInteractive
	{
		protected override void OnOverSocketRecieve (object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve (sender, socket);

			if (null == socket.GetComponentInParent<DHECharacterController> ()) {
				return;
			}

			DHECharacterController.CharacterSocketData dscd = socket.GetComponentInParent<DHECharacterController> ().socketData;

			if (socket == dscd.leftHand) {
				dscd.rightHand.Collider.enabled = false;
				dscd.rightHand.DiscardAll ();
			} else if (socket == dscd.rightHand) {
				dscd.leftHand.Collider.enabled = false;
				dscd.leftHand.DiscardAll ();
			}

		}

		protected override void OnRemovedFromSocket (object sender, DHSocket socket)
		{
			base.OnRemovedFromSocket (sender, socket);

			if (null == socket.GetComponentInParent<DHECharacterController> ()) {
				return;
			}

			DHECharacterController.CharacterSocketData dscd = socket.GetComponentInParent<DHECharacterController> ().socketData;

			if (socket == dscd.leftHand) {
				// Only the collider is restored here, and anything discarded from the other hand
				// on receive is not put back.
				dscd.rightHand.Collider.enabled = true;
			} else if (socket == dscd.rightHand) {
				dscd.leftHand.Collider.enabled = true;
			}
		}
	}
}
