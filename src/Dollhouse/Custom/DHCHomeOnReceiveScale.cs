/*
 * Shrinks the first DHSprites under any object the socket receives to a scale of 0.65, and sets it
 * back to 1 when the object is removed or discarded. The socket must be on this object, or Start
 * throws MissingComponentException.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
	public class DHCHomeOnReceiveScale : DHMonoBehaviour
	{

		DHSocket socket;

		IEnumerator Start ()
		{
			socket = GetComponent<DHSocket>();
			if(null == socket)
			{
				throw new MissingComponentException();
			}

			socket.OnReceivedObject += new DelegateDraggable(HandleReceivedObject);
			socket.OnRemovedObject += new DelegateDraggable(HandleRemovedObject);
			socket.OnDiscardObject += new DelegateDraggable(HandleRemovedObject);

			yield return 0;
		}


		void HandleReceivedObject(object sender, DHDraggableObject draggable)
		{
			// Passing true includes inactive children in the search.
			DHSprites sprite = draggable.GetComponentInChildren<DHSprites> (true);

			if (null != sprite) {
				sprite.Scale = new Vector2 (0.65f,0.65f);
			}

		}
		void HandleRemovedObject(object sender, DHDraggableObject draggable)
		{
			DHSprites sprite = draggable.GetComponentInChildren<DHSprites> (true);

			if (null != sprite) {
				sprite.Scale = new Vector2 (1.0f,1.0f);
			}

		}

		void OnDestroy()
		{
			socket.OnReceivedObject -= new DelegateDraggable(HandleReceivedObject);
			socket.OnRemovedObject -= new DelegateDraggable(HandleRemovedObject);
			socket.OnDiscardObject -= new DelegateDraggable(HandleRemovedObject);
		}
	}
}
