/*
 * Makes a ghost laugh and replay its animation when clicked. It replays the animation again
 * timeAfterDisabled seconds after this component is disabled while its object stays active.
 * PlayAnimation activates ghostAnim and restarts state "0" if an Animator is present.
 */
using UnityEngine;
using Dollhouse.Sound;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsGhostClicked : MonoBehaviour, IDHClickableObject {
		/// <summary>
		/// Set by DHCGrandparentsBreakingWire.Break.
		/// </summary>
		public DHCGrandparentsBreakingWire wire;
		public string animName;
		public Transform ghostAnim;
		public float timeAfterDisabled;
		public AudioClip ghostLaugh;
		public new bool enabled = true;
		private Quaternion _lastRotation;


		void OnDisable() {
			if(!gameObject.activeInHierarchy) {
				return;
			}

			Invoke("PlayAnimation", timeAfterDisabled);
		}

		public void DHC_OnClick() {
			sound.PlayMulti(ghostLaugh);
			PlayAnimation();
		}

		void PlayAnimation() {
			// The rotation is saved before SetActive and written back after it, so activation
			// leaves the ghost's world rotation unchanged.
			_lastRotation = ghostAnim.rotation;
			ghostAnim.gameObject.SetActive(true);
			ghostAnim.rotation = _lastRotation;
			if(ghostAnim.GetComponent<Animator>())
				ghostAnim.GetComponent<Animator>().Play("0");
		}
	}
}
