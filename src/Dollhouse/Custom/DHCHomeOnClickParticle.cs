/*
 * Removes live particles under a pointer press and spawns a copy of the system's first sub-emitter
 * at each removed particle; DHCHomeDestroyParticle then deletes each copy after its own main
 * duration. The press handler is attached to the camera manager's onPointerDown only through
 * SetListener, which toggles the subscription after a delay and flips `enabled` to match.
 * EnableListener and DisableListener skip the toggle when already in the requested state, while
 * ModifyListener always toggles.
 */
namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	/// <summary>
	/// D.H.C. home destroy particle.
	/// </summary>
	public class DHCHomeDestroyParticle : DHMonoBehaviour {

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public void DestroyMe (float delay) {
			StartCoroutine (Destroy (delay));
		}

		private IEnumerator Destroy (float delay) {
			yield return new WaitForSeconds (delay);
			Object.Destroy (gameObject);
		}
	}

	/// <summary>
	/// D.H.C. home on click particle.
	/// </summary>
	public class DHCHomeOnClickParticle : DHMonoBehaviour {

		private ParticleSystem ps;
		private ParticleSystem.Particle[] particles;
		private int particlesCount;

		public bool enabled;

		private IEnumerator Start () {
			ps = GetComponentInChildren<ParticleSystem> ();
			yield return null;
		}

		/// <summary>
		/// Handles the pointer down event.
		/// </summary>
		/// <param name="position">Position.</param>
		private void HandlePointerDown (Vector2 position) {
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint (position);
			// GetParticles copies the live particles into an array sized to the current count and
			// returns how many it copied.
			particles = new ParticleSystem.Particle[ps.particleCount];
			particlesCount = ps.GetParticles (particles);
			for (int i = 0; i < particlesCount; i++) {
				// A particle is hit when the press lies within half its current size of its
				// centre, so a particle of size 2 is hit within 1 unit.
				if (Vector2.Distance(particles[i].position, position) <= particles[i].GetCurrentSize(ps) * 0.5f) {
					var pos = particles [i].position;
					// Removing index i shifts later particles down, so the count drops and i steps
					// back to test the same index again.
					var list = new List<ParticleSystem.Particle> (particles);
					list.RemoveAt (i);
					particles = list.ToArray ();
					particlesCount--;
					i--;

					if (ps.subEmitters.enabled) {
						if (null != ps.subEmitters.GetSubEmitterSystem (0)) {
							var emission = ps.subEmitters.GetSubEmitterSystem (0).emission;
							emission.enabled = true;
							// The copy takes the removed particle's position and is parented to
							// this transform; the source sub-emitter's emission is switched on
							// before cloning.
							var go = Object.Instantiate (ps.subEmitters.GetSubEmitterSystem (0).gameObject, pos, Quaternion.Euler (0.0f, 0.0f, 0.0f), transform);
							Object.Destroy (go.GetComponent<DHIdentifier> ());
							// The copy must carry DHCHomeDestroyParticle, which deletes it once
							// its main duration has elapsed.
							go.GetComponent<DHCHomeDestroyParticle>().DestroyMe(go.GetComponent<ParticleSystem>().main.duration);
						}
					}
				}
			}
			// Writes back only the surviving particles, so the removed ones vanish from the
			// system.
			ps.SetParticles (particles, particles.Length);
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy () {
			// The flag records whether the handler is currently attached, so it is removed only in
			// that case.
			if (enabled) {
				ManagerSingleton<DHCameraManager>.Instance.onPointerDown -= HandlePointerDown;
			}
		}

		/// <summary>
		/// Enables the listener.
		/// </summary>
		public void EnableListener (float delay = 0.0f) {
			// Cancels any pending delayed toggle before deciding whether a new one is needed.
			StopAllCoroutines ();
			if (enabled) {
				return;
			}
			StartCoroutine (SetListener (delay));
		}

		/// <summary>
		/// Disables the listener.
		/// </summary>
		public void DisableListener (float delay = 0.0f) {
			StopAllCoroutines ();
			if (!enabled) {
				return;
			}
			StartCoroutine (SetListener (delay));
		}

		private IEnumerator SetListener (float delay) {
			yield return new WaitForSeconds (delay);
			if (enabled) {
				ManagerSingleton<DHCameraManager>.Instance.onPointerDown -= HandlePointerDown;
			} else {
				ManagerSingleton<DHCameraManager>.Instance.onPointerDown += HandlePointerDown;
			}
			// Flipped after the subscription change so the flag always describes the current
			// attachment.
			enabled = !enabled; 
		}

		/// <summary>
		/// Toggles unconditionally, whatever the current state.
		/// </summary>
		public void ModifyListener (float delay = 0.0f) {
			StopAllCoroutines ();
			StartCoroutine (SetListener (delay));
		}
	}
}
