/*
 * Turns off physics simulation of this object's clickable Rigidbody2D while the assigned socket is
 * receiving an object, and turns it back on once the receive has finished. The socket comes from
 * the inspector rather than from this object, and OnDestroy removes both handlers.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
	public class DHCHomeDisableOnReceiving : DHMonoBehaviour
	{
		public DHSocket mySocket;
	
		DHClickableObject myClickable;
		IEnumerator Start ()
		{
			myClickable = GetComponent<DHClickableObject>();
			mySocket.OnBeforeReceivedObject += new DelegateDraggable(MySocket_OnBeforeReceivedObject);
			mySocket.OnReceivedObject += new DelegateDraggable(MySocket_OnReceivedObject);

			yield return 0;
		}

		void MySocket_OnBeforeReceivedObject(object sender, DHDraggableObject draggable)
		{
			// Runs before the receive completes, so the body stays out of physics until
			// MySocket_OnReceivedObject runs.
			myClickable.RigidbodyClickable.simulated = false;
		}

		void MySocket_OnReceivedObject(object sender, DHDraggableObject draggable)
		{
			myClickable.RigidbodyClickable.simulated = true;
		}

		void Draggable_OnDestroyEvent(object sender)
		{
			DHDraggableObject draggable = (DHDraggableObject)sender;

			myClickable.RigidbodyClickable.simulated = true;
			draggable.OnDestroyEvent -= new Delegate(Draggable_OnDestroyEvent);
		}

		void OnDestroy()
		{
			mySocket.OnBeforeReceivedObject -= new DelegateDraggable(MySocket_OnBeforeReceivedObject);
			mySocket.OnReceivedObject -= new DelegateDraggable(MySocket_OnReceivedObject);
		}
	}
}
