namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	/// <summary>
	/// D.H.C. home on spawn sorting.
	/// </summary>
	public class DHCHomeOnSpawnSorting : DHMonoBehaviour {

		private DHConstantSpawner spawner;

		private IEnumerator Start () {
			spawner = GetComponent<DHConstantSpawner> ();
			spawner.OnDraggableSpawned += HandleDraggableSpawned;
			yield return null;
		}

		/// <summary>
		/// Handles the draggable spawned.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void HandleDraggableSpawned (object sender, DHDraggableObject draggable) {
			draggable.UpdateSorting (DHUtilities.GetOrderByY (draggable.GetComponent<BoxCollider2D> ().bounds.min.y), SpriteLayer.Floor1);
		}
	}
}
