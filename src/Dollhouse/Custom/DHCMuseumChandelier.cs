/*
 * Toggles a chandelier's fire effect, made of one fire-sound audio controller plus every
 * ParticleSystem under this object. Start allocates the controller, sets its volume from
 * soundPower and applies the serialized isOn. Each pointer-down flips isOn and reapplies it
 * through SettingOnOffSoundPS.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;

    public class DHCMuseumChandelier : DHInteractive {

        public bool isOn;
        public AudioClip fireSound;
        [Range(0, 1)]
        public float soundPower;

        DHAudioController audio;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            print("im never here");
            base.OnPointerDown(sender, position);

            isOn = !isOn;
            SettingOnOffSoundPS();
        }

        private void Start()
        {
            audio = DHSoundManager.Instance.AllocForCustomUse(fireSound, true, true, transform);
            audio.LockZToCamera = true;

            audio.Volume = soundPower;

            SettingOnOffSoundPS();
        }

        /// <summary>
        /// Starts or stops the sound and the child particle systems together. The children are
        /// looked up again on each call, so systems added at runtime are included.
        /// </summary>
        void SettingOnOffSoundPS()
        {
            if (isOn)
            {
                audio.Play();
                foreach (var part in GetComponentsInChildren<ParticleSystem>())
                {
                    part.Play();
                }
            }
            else
            {
                audio.Stop();
                foreach (var part in GetComponentsInChildren<ParticleSystem>())
                {
                    part.Stop();
                }
            }

        }
    }
}
