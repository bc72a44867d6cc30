/*
 * Swaps the water pistol's main sprite between a held look and a resting look as it is pressed,
 * released, lifted into the air or moved in and out of sockets. It plays a particle effect when
 * the pistol is received into a character's left or right hand socket. The fload flag is set in
 * Start from whether the pistol begins inside a socket, and it lets that pistol's first
 * hand-socket receive pass without firing.
 */
using Dollhouse.Core;
using MovementEffects;
using UnityEngine;

namespace Dollhouse.Custom.Hotel
{
    public class DHEWaterpistol : DHInteractive
    {
        public Sprite holdSprite;
        public Sprite restSprite;
        public Dollhouse.Extensions.DHEInstantiateParticleSystem particle;

        /// <summary>
        /// While true, the next hand-socket receive only clears this flag instead of squirting.
        /// </summary>
        private bool fload = true;

        void Start()
        {
            if (GetObject<DHDraggableObject>().DoNotHaveASocketParent()) {
                fload = false;
            }
            else {
                fload = true;
            }
        }

        protected override void OnAir(object sender)
        {
            base.OnAir(sender);
            (sender as DHDraggableObject).Sprites.MainSprite.sprite = restSprite;
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            DHDraggableObject obj = sender as DHDraggableObject;
            // On release over a hand socket the held sprite stays. In any other socket, or with no
            // socket, the rest sprite is set and the support collider is updated after the swap.
            if(obj.HaveASocketParent()) {
                if (obj.CurrentSocketParent.socketTag.name == "Default\\CharLeftHand" || obj.CurrentSocketParent.socketTag.name == "Default\\CharRightHand") {
                    obj.Sprites.MainSprite.sprite = holdSprite;
                }
                else {
                    obj.Sprites.MainSprite.sprite = restSprite;
                    obj.Physics.UpdateSupportCollider();
                }
            }
            else {
                obj.Sprites.MainSprite.sprite = restSprite;
                obj.Physics.UpdateSupportCollider();
            }
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            (sender as DHDraggableObject).Sprites.MainSprite.sprite = holdSprite;
        }
        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (socket.socketTag.name == "Default\\CharLeftHand" ||
                socket.socketTag.name == "Default\\CharRightHand") {
                (sender as DHDraggableObject).Sprites.MainSprite.sprite = holdSprite;
                // Example: a pistol that starts in a hand socket has fload true, so its first
                // receive only clears the flag and the next hand-socket receive calls Squirt.
                if (!fload)
                    Squirt();
                else
                    fload = false;
            }
        }
        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);
            (sender as DHDraggableObject).Sprites.MainSprite.sprite = restSprite;
        }

        void Squirt() {
            // Either the component or its particle system may be missing, and then nothing plays.
            if (particle != null && particle.ParticleSystem != null) {
                particle.ParticleSystem.Play();
            }
        }
    }
}
