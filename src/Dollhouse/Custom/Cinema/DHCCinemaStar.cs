/*
 * Drives a star prop: pressing starts both particle systems and a one-shot sound, and holding
 * starts a looping sound attached to this transform once per hold. Releasing stops the loop and
 * the particles. In Start, particle systems created by the instantiate helpers replace any that
 * were set in the inspector.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
	public class DHCCinemaStar : DHInteractive
	{
		public ParticleSystem ps1;
		public ParticleSystem ps2;
		public AudioClip sound;
        public DHEInstantiateParticleSystem psInst;
        public DHEInstantiateParticleSystem psInst2;

		private DHAudioController ac;
		private bool soundWasStarted;

		/// <summary>
		/// Clearing soundWasStarted lets the next hold start a fresh loop.
		/// </summary>
		protected override void OnPointerUp (object sender, Vector2 position)
		{
			if (ac != null) {
				ac.Stop ();
			}
			soundWasStarted = false;
			if (ps1 != null) {
				ps1.Stop ();
			}
			if (ps2 != null) {
				ps2.Stop ();
			}
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			if (ps1 != null) {
				ps1.Play ();
			}
			if (sound != null) {
				DHSoundManager.Instance.Play (sound);
			}
			if (ps2 != null) {
				ps2.Play ();
			}
		}

		protected override void OnPointerHold (object sender, Vector2 position)
		{
			// Holds fire repeatedly, so the flag limits the loop to one start per press.
			if (!soundWasStarted) {
				soundWasStarted = true;
				ac = DHSoundManager.Instance.Play (sound, 1, 0, true, true, transform);
			}
		}

        void Start()
        {
            if (psInst!=null && psInst.ParticleSystem!=null)
            {
                ps1 = psInst.ParticleSystem;
            }
            if (psInst2 != null && psInst2.ParticleSystem != null)
            {
                ps2 = psInst2.ParticleSystem;
            }
        }

		/// <summary>
		/// Stops a loop left over from a hold that was interrupted when the object was disabled.
		/// </summary>
		private void OnEnable ()
		{
			if (ac != null) {
				ac.Stop ();
			}
		}
	}
}
