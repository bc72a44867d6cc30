namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	/// <summary>
	/// D.H.C. home click sound.
	/// </summary>
	public class DHCHomeClickSound : DHInteractive {

		public enum Style {
			sequence, random
		}

		/// <summary>
		/// The sounds.
		/// </summary>
		public AudioClip[] sounds;

		/// <summary>
		/// The sequence.
		/// </summary>
		public Style sequence;

		/// <summary>
		/// The click count.
		/// </summary>
		private int clickCount;

		private IEnumerator Start () {
			yield return null;
		}

		/// <summary>
		/// Raises the pointer down event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="position">Position.</param>
		protected override void OnPointerDown (object sender, Vector2 position) {
			base.OnPointerDown (sender, position);

			switch (sequence) {
			case Style.sequence:
				PlayInSequence ();
				break;
			case Style.random:
				PlayRandomly ();
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Plaies the in sequence.
		/// </summary>
		private void PlayInSequence () {
			ManagerSingleton<DHSoundManager>.Instance.Play (sounds [clickCount++]);
			if (clickCount >= sounds.Length) {
				clickCount = 0;
			}
		}

		/// <summary>
		/// Plaies the randomly.
		/// </summary>
		private void PlayRandomly () {
			ManagerSingleton<DHSoundManager>.Instance.Play (sounds [Random.Range (0, sounds.Length)]);
		}
	}
}
