namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	/// <summary>
	/// D.H.C. home on spawn scale.
	/// </summary>
	public class DHCHomeOnSpawnScale : DHMonoBehaviour {

		/// <summary>
		/// The spawn scale.
		/// </summary>
		public float scale;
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
			draggable.Scale = new Vector2 (scale, scale);
		}
	}
}
