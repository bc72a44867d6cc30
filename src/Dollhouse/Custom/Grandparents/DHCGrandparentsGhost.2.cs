/*
 * Shows a ghost animation child and plays a named animation on it when clicked. At Start, Play
 * shows the first child, turns particle emission on and restarts animator state "0". If the child
 * is already active, Play instead retries after cooldownSec seconds, repeating until the child is
 * hidden.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Sound;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsGhost : MonoBehaviour, IDHClickableObject {
		public new bool enabled = true;
		public string animName;
		public GameObject ghostAnim;
		public float disableTime;
		public AudioClip ghostLaugh;
		private Animator _animator;
		public int cooldownSec;

		void Awake () {
			// Replaces any inspector value with the first child, so the object needs at least one
			// child.
			ghostAnim = this.transform.GetChild(0).gameObject;
			// Emission starts off and is turned back on only when Play reveals the child.
			ghostAnim.GetComponent<ParticleSystem>().enableEmission = false;
			_animator = this.transform.GetChild(0).GetComponent<Animator>();
		}

		void Start() {
			Play ();
		}

		void Play() {
			if(ghostAnim.activeSelf)
				Invoke("Play", cooldownSec);
			else {
				ghostAnim.SetActive(true);
				ghostAnim.GetComponent<ParticleSystem>().enableEmission = true;
	            ghostAnim.GetComponent<Animator>().Play("0");
			}
		}

		void OnDisable() {
			// Returns when the whole GameObject is going inactive, so only disabling the component
			// while its object stays active schedules the delayed call.
			if(!gameObject.activeInHierarchy) {
				return;
			}
				Invoke("PlayDelay", disableTime);
			
		}

		public void DHC_OnClick() {
			// Uses the child Animator cached in Awake; animName must name a state on it.
			_animator.Play(animName);
		}
	}
}
