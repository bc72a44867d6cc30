namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;
	using Dollhouse.Extensions;

	/// <summary>
	/// D.H.C. home bed.
	/// </summary>
	public class DHCHomeBed : DHMonoBehaviour {

		/// <summary>
		/// The blanket.
		/// </summary>
		public GameObject blanket;
		private DHSocket socket;

		private IEnumerator Start () {
			socket = GetComponent<DHSocket> ();
			socket.OnReceivedObject += HandleReceivedObject;
			socket.OnRemovedObject += HandleRemovedObject;
			socket.OnDiscardObject += HandleRemovedObject;
			yield return null;
		}

		/// <summary>
		/// Handles the received object.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void HandleReceivedObject (object sender, DHDraggableObject draggable) {
			blanket.SetActive (true);
		}

		/// <summary>
		/// Handles the removed object.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void HandleRemovedObject (object sender, DHDraggableObject draggable) {
			blanket.SetActive (false);
		}

		private void OnDestroy () {
			socket.OnReceivedObject -= HandleReceivedObject;
			socket.OnRemovedObject -= HandleRemovedObject;
			socket.OnDiscardObject -= HandleRemovedObject;
		}
	}
}
