/*
 * Turns a particle system's emission on while the key is pressed and off when it is released.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
    public class DHCPianoKey : DHInteractive
    {
        public DHEInstantiateParticleSystem ps;

        ParticleSystem particle; 

        void Start()
        {
            // particle is cached from ps here; both pointer handlers read it.
            particle = ps.ParticleSystem;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            var emission = particle.emission;
            emission.enabled = false;
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            var emission = particle.emission;
            emission.enabled = true;
        }

    }
}
