/*
 * Sets the rotation of draggables this socket receives. The angle comes from the first rotateList
 * entry whose containName appears, ignoring case, in the draggable's name. When onlyAcceptList is
 * set at Start, an ignore check is also registered, and it rejects draggables that match no entry.
 * Start attaches the socket handlers and OnDestroy detaches them.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHERotateInSocket : DHMonoBehaviour
    {

		[System.Serializable]
		public class DraggRotate
		{
			public string containName;
			public float rotate;
		}

		public List<DraggRotate> rotateList;
		public bool onlyAcceptList;



		private DHSocket socket;

		private void Start()
		{
			socket = GetComponent<DHSocket>();
			socket.OnReceivedObject += HandleRecieve;
			socket.OnRemovedObject += HandleRemove;
			if(onlyAcceptList)
			{
				socket.draggableIgnoreInterogations += IgnoreDraggable;
			}
		}

		private bool IgnoreDraggable(DHDraggableObject dho, Vector2 pos)
		{
			// Both names are lowered, so the entry "cup" matches a draggable named "BlueCup".
			// Returning false means the draggable is not ignored.
			if(rotateList.Any(i => dho.name.ToLower().Contains(i.containName.ToLower())))
			{
				return false;
			}

			return true;
		}

		private void HandleRecieve(object sender, DHDraggableObject dho)
		{
			if(rotateList == null)
			{
				return;
			}
			DraggRotate item;
			// Find returns the first matching entry, so list order decides between several
			// matches.
			if((item = rotateList.Find(i => dho.name.ToLower().Contains(i.containName.ToLower()))) != null)
			{
				dho.LocalRotation = item.rotate;
			}
		}
		private void HandleRemove(object sender, DHDraggableObject dho)
		{
			if(rotateList == null)
			{
				return;
			}
            DraggRotate item;
            if ((item = rotateList.Find(i => dho.name.ToLower().Contains(i.containName.ToLower()))) != null)
            {
            }
        }

        void OnDestroy()
		{
			if(socket != null)
			{
				socket.OnReceivedObject -= HandleRecieve;
				socket.OnRemovedObject -= HandleRemove;
				if(onlyAcceptList)
				{
					socket.draggableIgnoreInterogations -= IgnoreDraggable;
				}
			}
		}
    }
}
