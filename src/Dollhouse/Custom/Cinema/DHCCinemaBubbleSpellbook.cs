/*
 * Shows two particle effects and plays sound while the spellbook is pressed, and stops them when
 * it is released. Start takes the particle systems from the two instantiator components when they
 * have produced one. The soundWasStarted flag gates the looping sound whose handle is kept in ac,
 * and OnPointerUp clears the flag.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
	public class DHCCinemaBubbleSpellbook : DHInteractive
	{

		public ParticleSystem ps1;
		public ParticleSystem ps2;
		public AudioClip sound;
		public DHEInstantiateParticleSystem psInst, psInst2;

		DHAudioController ac;

		/// <summary>
		/// Set on the first pointer-down and cleared on pointer-up, so further down events in the
		/// same press do not replace the handle in ac.
		/// </summary>
		bool soundWasStarted = false;

		protected override void OnPointerUp(object sender, Vector2 position)
		{
			ac.Stop();
			soundWasStarted = false;
			if (ps1 != null) ps1.Stop();
			if (ps2 != null) ps2.Stop();
		}

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
			if (!soundWasStarted)
			{
				soundWasStarted = true;
				ac = DHSoundManager.Instance.Play(sound, 1, 0, true, true, this.transform);
			}

            if (ps1 != null) ps1.GetComponent<ParticleSystem>().Play();
			if (sound != null) DHSoundManager.Instance.Play(sound, 1, 0, false, true, transform, false, false, 1f);
			if (ps2 != null) ps2.GetComponent<ParticleSystem>().Play();
		}

        protected override void OnPointerHold(object sender, Vector2 position)
        {
			
		}

		void Start()
		{
            // An instantiated system replaces any inspector-assigned ps1 or ps2, but only when the
            // instantiator and its system both exist.
            if (psInst != null && psInst.ParticleSystem != null) ps1 = psInst.ParticleSystem;
            if (psInst2 != null && psInst2.ParticleSystem != null) ps2 = psInst2.ParticleSystem;
		}

		void OnEnable()
		{
			if (ac != null) ac.Stop();
		}
	}

}
