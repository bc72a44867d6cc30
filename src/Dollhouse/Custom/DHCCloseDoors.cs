/*
 * Links one main door to a group of other doors. Once the main door starts closing, every listed
 * door that is still open is closed after the main door's close time. When the main door opens,
 * the BoxCollider2D on this object is enabled again. Start waits one frame at a time until all
 * references resolve, and only then subscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;
namespace Dollhouse.Custom
{
	public class DHCCloseDoors : DHMonoBehaviour
	{
		[TargetType(typeof(DHEDoor))]
		public RComponent door;

		[TargetType(typeof(DHEDoor))]
		public RComponent[] doors;

		DHEDoor currDoor;
		DHEDoor[] curDoors;

		IEnumerator Start()
		{

			while (!door.IsAssigned()) {
				yield return null;
			}

			foreach (var item in doors) {
				while (!item.IsAssigned()) {
					yield return null;
				}
			}

			currDoor = door.GetTarget<DHEDoor>();
			currDoor.onClosing += HandleClosing;
			currDoor.onOpening += HandleOpening;

			curDoors = new DHEDoor[doors.Length];
			for (int i = 0; i < curDoors.Length; i++) {
				curDoors[i] = doors[i].GetTarget<DHEDoor>();
			}
		}
		void OnDestroy()
		{
			if (currDoor != null) {
				currDoor.onClosing -= HandleClosing;
				currDoor.onOpening -= HandleOpening;
			}
		}

		void CloseDoors()
		{
			for (int i = 0; i < curDoors.Length; i++) {
				if (curDoors[i].isOpen) curDoors[i].Close(true);
			}
		}
		void HandleClosing(object sender)
		{
			if (curDoors != null) {
				// Invoke finds the method by its string name, so renaming CloseDoors would
				// silently stop the group from closing.
				Invoke("CloseDoors", currDoor.CloseTime);
			}
		}
		void HandleOpening(object sender)
		{
			transform.GetComponent<BoxCollider2D>().enabled = true;

		}
	}

}
