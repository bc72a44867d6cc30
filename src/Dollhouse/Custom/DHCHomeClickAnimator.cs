namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	/// <summary>
	/// D.H.C. home click animator.
	/// </summary>
	public class DHCHomeClickAnimator : DHInteractive {

		[Header ("States")]
		public List<string> state;

		/// <summary>
		/// The index.
		/// </summary>
		public int index;
		private Animator anim;

		private IEnumerator Start () {
			anim = GetComponent<Animator> ();
			yield return null;
		}

		/// <summary>
		/// Raises the pointer down event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="position">Position.</param>
		protected override void OnPointerDown (object sender, Vector2 position) {
			base.OnPointerDown (sender, position);
			if (anim && 0 < state.Count) {
				if (state.Count <= (index = index + 1)) {
					index = 0;
				}
				anim.Play (state [index]);
			}
		}

		public void SetCollider () {
			var collideres = GetComponentsInChildren<Collider2D> ();
			foreach (Collider2D collide in collideres) {
				collide.enabled = !collide.enabled;
			}
		}
	}
}
