/*
 * Hides this object by scaling it to zero while the camera manager's current room is in
 * ignoredRooms, and shows it at unit scale otherwise. Awake hides it at once. Start then waits
 * each frame until the camera manager and its current room exist, subscribes to room changes and
 * applies the current room. OnDestroy unsubscribes if the manager is still there.
 */
using System.Collections;
using System.Collections.Generic;

using Dollhouse.Core;

using UnityEngine;
using UnityEngine.UI;


namespace Dollhouse.Extensions
{
	public class DHERoomChange : MonoBehaviour 
	{
		public DHGeneralGameManager.RoomInformations[] ignoredRooms;

		private void DisableIfBad(DHGeneralGameManager.RoomInformations current)
		{
			if (ignoredRooms != null)
			{
				foreach (var room in ignoredRooms)
				{
					// Rooms are matched by RoomName only.
					if (room.RoomName == current.RoomName)
					{
						gameObject.transform.localScale = Vector3.zero;
						return;
					}
				}
			}
			gameObject.transform.localScale = Vector3.one;
		}

		private void Awake()
		{
			// The object stays hidden until the first room check in Start decides its visibility.
			gameObject.transform.localScale = Vector3.zero;
		}

		private IEnumerator Start()
		{
			while (ManagerSingleton<DHCameraManager>.Instance == null || ManagerSingleton<DHCameraManager>.Instance.CurrentRoom == null)
			{
				yield return null;
			}

			ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += HandleRoomChanged;
			
			DisableIfBad(ManagerSingleton<DHCameraManager>.Instance.CurrentRoom);
		}

		private void HandleRoomChanged(DHGeneralGameManager.RoomInformations Info)
		{
			DisableIfBad(Info);
		}

		private void OnDestroy()
		{
			if (ManagerSingleton<DHCameraManager>.Instance != null)
			{
				ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= HandleRoomChanged;
			}
		}
	}
}
