/*
 * Puffs scent when this object is dragged over a socket tagged as the character outfit: it emits
 * one particle and plays the optional sound. The alreadyCalled flag then blocks further puffs.
 * Repeat runs 0.1 seconds later and schedules ResetState 1.5 seconds after that, so the next puff
 * can come about 1.6 seconds after the last.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEHotelPerfume : DHInteractive
    {
        public AudioClip perfumeSound;

        ParticleSystem particle;

        private void Start()
        {
            particle = GetComponentInChildren<ParticleSystem>();
        }

        private void OnDestroy()
        {
        }


        private bool alreadyCalled;

        private void OnHover(DHSocket socket)
        {

            // Hold events keep firing while over the socket, so the flag limits them to one puff
            // per reset cycle.
            if (socket.socketTag.name == "Default\\CharOutfit" && !alreadyCalled)
            {
                alreadyCalled = true;
                particle.Emit(1);
                if (perfumeSound != null)
                    ManagerSingleton<DHSoundManager>.Instance.Play(perfumeSound, 1f, 0f, false, false, null, false, false, 1f);
                CancelInvoke("Repeat");
                Invoke("Repeat", 0.1f);
            }

        }

        private void OffHover()
        {
        }

        private void Repeat()
        {
            Invoke("ResetState", 1.5f);
        }

        private void ResetState()
        {
            alreadyCalled = false;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            OffHover();
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }


        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            base.OnOverSocketHold(sender, socket);
            OnHover(socket);
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);
            OffHover();
        }
    }
}
