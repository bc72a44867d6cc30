/*
 * Plays a looping sound for three seconds when this item is received into a socket tagged
 * Default\\CharMask that belongs to a character. It stops the sound early if the item is removed
 * from any socket.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEGasMaskSound : DHInteractive
    {
        public AudioClip darthSound;

        private DHAudioController ac;

        private void Start()
        {
            // Allocated once, attached to this transform. With Loop set, the sound repeats until
            // DisableSound or a removal stops it.
            ac = DHSoundManager.Instance.AllocForCustomUse(darthSound, true, true, transform);
            ac.Loop = true;
            ac.LockZToCamera = true;
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if(socket.GetComponentInParent<DHECharacterController>() != null)
            {
                if(socket.socketTag.name == "Default\\CharMask")
                {
                    ac.Play();

                    Invoke("DisableSound", 3f);
                }
            }
        }
        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);

            // CancelInvoke with no argument cancels every pending Invoke on this component,
            // including DisableSound.
            CancelInvoke();
            if (ac.IsPlaying)
            {
                ac.Stop();
            }
        }
        private void DisableSound()
        {
            if (ac.IsPlaying)
            {
                ac.Stop();
            }
        }
    }
}
