/*
 * Runs a volcano's looping background sound and an explosion on press. Start subscribes to the
 * before-save event and starts the loop at loopVolume. A press plays the particle system under
 * volcanoExplosion and the explosion sound at explosionVolume. It also disables the BoxCollider2D
 * and sets isOnCooldown until ResetBox runs cooldownTime seconds later.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;

    public class DHCMuseumVolcano : DHInteractive {

        public AudioClip volcanoExplosionSound;
        public AudioClip volcanoBgSound;
        public DHAudioController ac;
        public Transform volcanoExplosion;
        public bool isOnCooldown;
        public float cooldownTime;
        [Range(0, 1)]
        public float loopVolume;
        [Range(0, 1)]
        public float explosionVolume;


        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
            ac = DHSoundManager.Instance.AllocForCustomUse(volcanoBgSound, false, true, transform);
            ac.Loop = true;
            ac.LockZToCamera = true;
            ac.Volume = loopVolume;
            ac.Play();
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);

            // Without a ParticleSystem under volcanoExplosion, a press does nothing beyond the
            // base handling and no cooldown starts.
            if (volcanoExplosion.GetComponentInChildren<ParticleSystem>() != null)
            {
                volcanoExplosion.GetComponentInChildren<ParticleSystem>().Play();
                GetComponent<BoxCollider2D>().enabled = false;
                isOnCooldown = true;
                DHSoundManager.Instance.Play(volcanoExplosionSound, explosionVolume, 0, false, true, transform);
                Invoke("ResetBox", cooldownTime);
            }
        }
      
        private void ResetBox()
        {
            isOnCooldown = false;
            GetComponent<BoxCollider2D>().enabled = true;
        }

        /// <summary>
        /// Before a save, the pending ResetBox is cancelled and its effects are applied directly.
        /// The particles are also stopped and cleared, leaving none alive.
        /// </summary>
        private void HandleBeforeSave()
        {
            CancelInvoke("ResetBox");
            isOnCooldown = false;

            if (volcanoExplosion.GetComponentInChildren<ParticleSystem>() != null)
            {
                volcanoExplosion.GetComponentInChildren<ParticleSystem>().Stop();
                volcanoExplosion.GetComponentInChildren<ParticleSystem>().Clear();
            }
            GetComponent<BoxCollider2D>().enabled = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }
    }
}
