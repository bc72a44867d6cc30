/*
 * Toggles a fire on each press by playing or stopping both its particle system and its looping
 * sound together. Start allocates the looping sound, takes the particle system from the
 * instantiate helper and can replace its start colour with a single fixed colour. It then applies
 * isOn so the visuals and sound match the stored state.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
	public class DHCCinemaStartStopFire : DHInteractive
	{
		public bool isOn;

		ParticleSystem ps;
		DHAudioController ac;

		public bool setColorForParticle;
		public Color colorForParticle;
		public bool firstStartSettings;
		public AudioClip sound;
        public DHEInstantiateParticleSystem partInst;

		[Range (0, 1)]
		public float soundVolume = 1;

		protected override void OnPointerUp (object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			if (isOn) {
				isOn = false;
				if (ac != null) ac.Stop ();
				ps.Stop ();
			} else {
				isOn = true;
				if (ac != null) ac.Play ();
				ps.Play ();
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
		}

		void Start ()
		{
            if (sound != null)
            {
                ac = DHSoundManager.Instance.AllocForCustomUse(sound, true, true, transform);
                ac.Loop = true;
                ac.Volume = soundVolume;
            }
			ps = partInst.ParticleSystem;
			if (setColorForParticle) {
				var main = ps.main;
				main.startColor = new ParticleSystem.MinMaxGradient (colorForParticle);
			}
			// On a fresh object firstStartSettings is false, so the fire starts lit and the flag
			// is set. When the flag is already true, the serialized isOn is kept, lit or not.
			if (!firstStartSettings) {
				firstStartSettings = true;
				isOn = true;
			} 

			if (isOn) {
				ps.Play ();
				if (ac != null) ac.Play ();
			} else {
				ps.Stop ();
				if (ac != null) ac.Stop ();
			}
		}
	}
}
