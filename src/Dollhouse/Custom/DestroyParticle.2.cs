/*
 * Destroys its own GameObject once the particle system on it reports that it has stopped, which
 * Unity does only when the system's stop action is set to Callback.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom {
	public class DestroyParticle : MonoBehaviour {
		void OnParticleSystemStopped() {
			Destroy(this.gameObject);
		}
	}
}
