/*
 * Sets up a toilet. The toilet socket accepts only objects whose name contains "Piece" and draws
 * each received object just below the sit socket. A button click plays the flush sound. Start
 * resolves each reference in turn, waiting one frame at a time until it is assigned, so later
 * references stay null while earlier ones are still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
	public class DHCToilet : DHMonoBehaviour
	{
		[TargetType(typeof(DHSocket))]
		public RComponent rtoiletSocket;
		[TargetType(typeof(DHSocket))]
		public RComponent rsitSocket;
		[TargetType(typeof(DHClickableObject))]
		public RComponent rbutton;

		public AudioClip flushSound;

		DHSocket toiletSocket;
		DHSocket sitSocket;
		DHClickableObject button;
		DHAudioController aud;


		IEnumerator Start()
		{
			while (!rtoiletSocket.IsAssigned()) {
				yield return null;
			}
			print(name + " toiletstart");
			toiletSocket = rtoiletSocket.GetTarget<DHSocket>();
			toiletSocket.draggableIgnoreInterogations += IgnoreDraggable;
			toiletSocket.OnBeforeReceivedObject += HandleRecieve;

			while (!rsitSocket.IsAssigned()) {
				yield return null;
			}


			sitSocket = rsitSocket.GetTarget<DHSocket>();

			while (!rbutton.IsAssigned()) {
				yield return null;
			}
			button = rbutton.GetTarget<DHClickableObject>();
			button.OnPointerUp += HandleClick;

			aud = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(flushSound);

			yield return null;
		}

		void OnDestroy()
		{
			if (toiletSocket != null) {
				toiletSocket.draggableIgnoreInterogations -= IgnoreDraggable;
				toiletSocket.OnBeforeReceivedObject -= HandleRecieve;
			}
			if (button != null) {
				button.OnPointerUp -= HandleClick;
			}

		}

		void HandleRecieve(object sender, DHDraggableObject dho)
		{
			// Two below the sit socket's order puts the received object behind whatever sits on
			// the seat; for example, a sit socket order of 10 gives 8.
			dho.UpdateSorting(sitSocket.SortingOrder - 2);
		}
		void HandleClick(object sender, Vector2 pos)
		{
			if (flushSound != null)
				ManagerSingleton<DHSoundManager>.Instance.Play(flushSound);
		}

		bool IgnoreDraggable(DHDraggableObject dho, Vector2 position)
		{
			// Returning false lets the object in; any name without "Piece" is ignored.
			if (dho.name.Contains("Piece")) {
				return false;
			}
			return true;
		}
	}
}
