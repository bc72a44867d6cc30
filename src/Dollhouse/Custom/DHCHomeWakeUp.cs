/*
 * Pressing the assigned clickable opens the eyes of the first character under each listed socket,
 * each after its own random delay. Characters whose eyes are already open are left alone. Without
 * a clickable, nothing is subscribed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
	/// <summary>
	/// A script that when clickable is pressed it open up eyes of receiving characters from sockets.<br />
	/// </summary>
	public class DHCHomeWakeUp : DHMonoBehaviour
	{
		public DHClickableObject clickable;
		public List<DHSocket> sockets;
		public Vector2 delayInterval;

		IEnumerator Start ()
		{
			if(clickable) {
				clickable.OnPointerDown += new DelegatePosition (Clickable_OnPointerDown);

			}
			
			yield return 0;
		}

		void Clickable_OnPointerDown (object sender, Vector2 position)
		{
			sockets.ForEach (item => {
				StartWakeUp (item.GetComponentInChildren<DHECharacterController>()); 
			});
		}

		void StartWakeUp (DHECharacterController character)
		{
			if (character) {
				StartCoroutine (WakeUp (character));
			}
		}

		IEnumerator WakeUp (DHECharacterController character)
		{
			// Random.Range with floats includes both ends, so a delayInterval of (1, 3) waits
			// anywhere from 1 to 3 seconds.
			yield return new WaitForSeconds (Random.Range (delayInterval.x, delayInterval.y));

			if (!character.visualData.AreEyesOpen()) {
				character.visualData.OpenEyes();
                character.OpenCharacterEyes(false);
			}
			yield return null;
		}

		void OnDestroy() {
			if(clickable) {
				clickable.OnPointerDown -= new DelegatePosition (Clickable_OnPointerDown);
			}
		}
	}
}
