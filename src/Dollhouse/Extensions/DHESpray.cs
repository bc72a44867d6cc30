/*
 * Plays a particle effect and a looping sound while the dragged object holds over a hover target
 * tagged as the character's mouth. Both stop when the hover ends or the pointer is released. The
 * wasStarted flag lets only the first hold event start them, until an exit or a release clears the
 * flag.
 */
using UnityEngine;

using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHESpray : DHMonoBehaviour
    {
        ParticleSystem particleSystem;
        public AudioClip spraySound;
        public DHEInstantiateParticleSystem particle;

        DHDraggableObject draggable;
        DHAudioController ac;

        bool wasStarted;

        void Start()
        {
            // The looping sound is created up front and stopped at once, so the handlers only call
            // Play and Stop on this one controller; ac can be null, which is why every use checks
            // it.
            ac = ManagerSingleton<DHSoundManager>.Instance.Play(spraySound, delay : 1, fadeIn : false, loop : true, volume : 1f,
                                                    target : null);
            if (ac != null)
                ac.Stop();

            draggable = GetComponent<DHDraggableObject>();
            draggable.OnOverHoverHold += HandleOnHoverHold;
            draggable.OnOverHoverExit += HandleOnHoverExit;

            draggable.OnPointerUp += HandlePointerUp;

            // The particle system comes from the assigned DHEInstantiateParticleSystem, so
            // particle must be set in the inspector.
            particleSystem = particle.ParticleSystem;
            wasStarted = false;
        }

        void HandleOnHoverHold(object sender, DHHovering hovering)
        {

            // Holding over any other tag does nothing, and a second mouth hold is ignored while
            // wasStarted is true.
            if (hovering.hoverTag.IsEqual(DHTagsDefinitions.DefaultHoverTags.CharMouth) && !wasStarted)
            {
                wasStarted = true;
                print("mouth socket");
                particleSystem.Play();
                if (ac != null)
                    ac.Play();
            }
        }
    

        void HandleOnHoverExit(object sender, DHHovering hovering)
        {
            particleSystem.Stop();
            if (ac != null)
                ac.Stop();
            wasStarted = false;
        }

        void HandlePointerUp(object sender, Vector2 position)
        {
            // Releasing the pointer resets the same state as a hover exit, so the effect does not
            // keep running after a drop.
            particleSystem.Stop();
            if (ac != null)
                ac.Stop();
            wasStarted = false;
        }


        void OnDestroy()
        {
            // Each unsubscribe is guarded because draggable is only assigned in Start.
            if (draggable != null)
                draggable.OnOverHoverHold -= HandleOnHoverHold;
            if (draggable != null)
                draggable.OnOverHoverExit -= HandleOnHoverExit;
            if (draggable != null)
                draggable.OnPointerUp -= HandlePointerUp;
        }
    }
}
