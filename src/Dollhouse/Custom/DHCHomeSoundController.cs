namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	/// <summary>
	/// D.H.C. home sound controler.
	/// </summary>
	public class DHCHomeSoundController : DHMonoBehaviour {

		/// <summary>
		/// Sound.
		/// </summary>
		public AudioClip sound;

		/// <summary>
		/// If set to <c>true</c> loop.
		/// </summary>
		public bool loopSound;

		/// <summary>
		/// If set to <c>true</c> is3d.
		/// </summary>
		public bool is3D;

		/// <summary>
		/// The play on awaker.
		/// </summary>
		public bool playOnAwaker;

		/// <summary>
		/// If set to <c>true</c> is playing.
		/// </summary>
		public bool isPlaying;

		/// <summary>
		/// The clickable.
		/// </summary>
		public DHClickableObject clickable;

		/// <summary>
		/// The sound controller.
		/// </summary>
		private DHAudioController soundController;

		private IEnumerator Start () {
			if (null != sound) {
				soundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (sound, true);
				soundController.Loop = loopSound;
				if (is3D) {
					DHUtilities.SetParent (soundController, transform);
					soundController.LocalPosition = Vector3.zero;
					ManagerSingleton<DHSoundManager>.Instance.lockZToCamera.Add (soundController);
					soundController.is3D = true;
					soundController.GetComponent<AudioSource> ().playOnAwake = playOnAwaker;
				}

				if (null != clickable) {
					clickable.OnPointerDown += Clickable_OnPointerDown;
				}
			}
			HandleSound (isPlaying);
			yield return null;
		}

		/// <summary>
		/// Clickable_s the on pointer down.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="position">Position.</param>
		private void Clickable_OnPointerDown (object sender, Vector2 position) {
			HandleSound (!soundController.IsPlaying);
		}

		/// <summary>
		/// Handles the sound.
		/// </summary>
		/// <param name="playSound">If set to <c>true</c> play sound.</param>
		public void HandleSound (bool playSound) {
			if (null != soundController) {
				if (!soundController.IsPlaying && playSound == true) {
					soundController.Play ();
					isPlaying = true;
				} else if (soundController.IsPlaying && !playSound) {
					soundController.Stop ();
					isPlaying = false;
				}
			}
		}

		private void OnDestroy () {
			if (null != clickable) {
				clickable.OnPointerDown -= Clickable_OnPointerDown;
			}
		}
	}
}
