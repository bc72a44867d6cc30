/*
 * Plays a particle effect and a heal sound once the dino socket holds as many items as it accepts.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEDinoParticleEffectController : DHMonoBehaviour
    {
        public RGameObject particleParent;
        public DHSocket dinoSocket;
        public AudioClip healSound;

        void Start()
        {
            dinoSocket.OnReceivedObject += HandleReceived;
        }

        void HandleReceived(object sender, DHDraggableObject dho)
        {
            // Fires on the receive that brings Count up to maxAcceptedItems; the sound is passed
            // the grandparent transform.
            if (dinoSocket.Count == dinoSocket.maxAcceptedItems)
            {
                particleParent.Target.GetComponentInChildren<ParticleSystem>().Play();
                ManagerSingleton<DHSoundManager>.Instance.Play(healSound, 1, 0, false, true, transform.parent.parent);
            }
        }
    }
}
