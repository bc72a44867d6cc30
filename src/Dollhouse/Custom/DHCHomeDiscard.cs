/*
 * When an object lands in this object's socket, each socket nested in that object whose tag is
 * listed in sockets is emptied and has its collider turned off. Those sockets are kept in
 * draggableSockets, and removing or discarding the object turns all their colliders back on and
 * clears the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
	public class DHCHomeDiscard : DHMonoBehaviour
	{
		public List<DHTagsDefinitions.SensitiveType> sockets;
		public List<DHSocket> draggableSockets; 

		DHSocket socket;
		IEnumerator Start ()
		{
			// The list is rebuilt in Start, so any sockets assigned in the inspector are dropped.
			draggableSockets = new List<DHSocket> ();
			socket = GetComponent<DHSocket> ();
			socket.OnReceivedObject += new DelegateDraggable(Socket_OnReceivedObject);
			socket.OnRemovedObject += new DelegateDraggable(Socket_OnRemovedObject);
			socket.OnDiscardObject += new DelegateDraggable(Socket_OnRemovedObject);

			yield return 0;
		}

		void Socket_OnRemovedObject(object sender, DHDraggableObject draggable)
		{
			draggableSockets.ForEach(item => {
				item.SetCollider(true);
			});
			draggableSockets.Clear();
		}

		void Socket_OnReceivedObject(object sender, DHDraggableObject draggable)
		{
			DHSocket[] sockets = draggable.GetComponentsInChildren<DHSocket>();

			foreach (DHSocket s in sockets) {
				if (this.sockets.Contains(s.socketTag)) {
					s.DiscardAll ();
					s.SetCollider (false);
					draggableSockets.Add (s);
				}
			}
		}




		void OnDestroy()
		{
			if (socket) {
				socket.OnReceivedObject -= new DelegateDraggable(Socket_OnReceivedObject);
				socket.OnRemovedObject -= new DelegateDraggable(Socket_OnRemovedObject);
				socket.OnDiscardObject -= new DelegateDraggable(Socket_OnRemovedObject);
			}
		}
	}
}
