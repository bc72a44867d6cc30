/*
 * Plays the animator's "Play" state on press only while canBePlayed is false; the boiler reads the
 * same flag to decide whether a lever press moves the arrow.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents
{
	public class DHCGrandparentsPlayAnimation : DHInteractive
	{
		public bool canBePlayed;

		protected override void OnPointerUp (object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			if (!canBePlayed) {
				transform.GetComponent<Animator> ().Play ("Play");

			}
		}
	}
}
