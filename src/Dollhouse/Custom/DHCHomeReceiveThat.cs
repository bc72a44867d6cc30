using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
	/// <summary>
	/// A script that makes a socket to receive only a type of characters.<br />
	/// Attach the Script to the socket. <br />
	/// Required components:
	/// DHSocket
	/// </summary>
	public class DHCHomeReceiveThat : DHMonoBehaviour
	{
		public CharacterBodyType characterType;

		DHSocket socket;
		IEnumerator Start ()
		{
			socket = GetComponent<DHSocket> ();
			socket.draggableIgnoreInterogations += MyIgnore;
			yield return 0;
		}

		bool MyIgnore(DHDraggableObject draggable, Vector2 position)
		{
			DHECharacterController controller = draggable.GetComponent<DHECharacterController>();
			if (null != controller && controller.bodyType == characterType)
				return false;
			return true;
		}

		void OnDestroy()
		{
			socket.draggableIgnoreInterogations -= MyIgnore;
		}
	}
}
