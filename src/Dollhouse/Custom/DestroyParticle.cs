/*
 * Destroys its GameObject once the longest child particle duration has passed, or at once if it
 * has no particle systems. DestoryMe cancels that timer, turns off emission and stops every
 * system, then destroys the object after 0.5 s so live particles can fade out.
 */
using UnityEngine;

namespace Dollhouse.Custom
{
public class DestroyParticle : MonoBehaviour {


		private void OnEnable(){

		ParticleSystem[] psArr = GetComponentsInChildren<ParticleSystem> ();

		// With durations of 1.5 s and 3 s, max ends at 3 and destruction is scheduled after 3 s.
		float max = 0;
		if (psArr.Length != 0) {
			for (int i = 0; i < psArr.Length; i++) {
				var mainModule = psArr [i].main;
				if (mainModule.duration > max) {
					max = psArr [i].main.duration;
				
				}

			}
			Invoke ("DestroyThis", max);
		} else {
			DestroyThis ();
		}
			
	}
	private void DestroyThis(){
		if (gameObject != null) {
			Destroy (gameObject);
		}
	}
		public  void DestoryMe(){
		CancelInvoke ("DestroyThis");
		ParticleSystem[] psArr = GetComponentsInChildren<ParticleSystem> ();
		if (psArr.Length != 0) {
			for (int i = 0; i < psArr.Length; i++) {
				var emmission = psArr [i].emission;
				emmission.enabled = false;
				psArr [i].Stop ();
			}
		}
			Invoke ("DestroyThis", 0.5f);
	}
}
}
