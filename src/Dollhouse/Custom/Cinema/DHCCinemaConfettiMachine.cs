/*
 * Makes a confetti burst on press. Start instantiates the particle prefab under
 * hereToInstantiateThePS, puts it on the S_INTERACTIVE sorting layer and applies startRotation. A
 * press plays the particles and confettiSound and disables the BoxCollider2D, and StopParticle
 * stops the particles and re-enables the collider two seconds later, so presses during a burst
 * cannot start another.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaConfettiMachine : DHInteractive
    {
        ParticleSystem particleSystem;
        GameObject tempParticle;
        DHAudioController ac;

        public AudioClip confettiSound;
        public Transform hereToInstantiateThePS;
        public GameObject particlePrefab;
        public bool rotateLeft;
        public Vector3 startRotation;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            particleSystem.Play();
            ac = DHSoundManager.Instance.Play(confettiSound, 1f, 0f, false, true, transform);
            GetComponent<BoxCollider2D>().enabled = false;
            Invoke("StopParticle", 2f);
        }

        void Start()
        {
            this.tempParticle = (GameObject)Object.Instantiate(this.particlePrefab, this.hereToInstantiateThePS);
            this.tempParticle.transform.localPosition = Vector3.zero;
            // DontSave keeps the spawned instance out of saved scenes.
            this.tempParticle.hideFlags = HideFlags.DontSave;
            this.particleSystem = this.tempParticle.GetComponent<ParticleSystem>();
            this.particleSystem.GetComponent<Renderer>().sortingLayerName = "S_INTERACTIVE";

                this.particleSystem.transform.localEulerAngles = this.startRotation;
                this.particleSystem.transform.localPosition = Vector3.zero;
        }



        void StopParticle()
        {
            this.particleSystem.Stop();
            this.GetComponent<BoxCollider2D>().enabled = true;

        }
    }
}
