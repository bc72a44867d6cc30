/*
 * Plays a particle effect while this object is dragged over a socket whose tag is in mySockets.
 * The effect comes from a child DHEInstantiateParticleSystem. Dragging over any other socket stops
 * it, as do leaving a listed socket and releasing the pointer.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using FastSerializer;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHEHoverParticleSystem : DHInteractive
    {
        public List<DHTagsDefinitions.SensitiveType> mySockets;
        private Extensions.DHEInstantiateParticleSystem myPs;

        private IEnumerator Start()
        {
            // The lookup runs before the yield, so myPs is set on the first frame. The child's
            // particle system is created in its own Awake.
            myPs = GetComponentInChildren<Extensions.DHEInstantiateParticleSystem>();
            yield return null;
        }


        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            if (myPs.ParticleSystem.isPlaying)
            {
                myPs.ParticleSystem.Stop();
            }
        }

        protected override void OnOverSocketDrag(object sender, DHSocket socket)
        {
            base.OnOverSocketDrag(sender, socket);

            if (mySockets.Contains(socket.socketTag))
            {
                if (!myPs.ParticleSystem.isPlaying)
                {
                    myPs.ParticleSystem.Play();
                }
            }
            else if (myPs.ParticleSystem.isPlaying)
            {
                myPs.ParticleSystem.Stop();
            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);
            if (mySockets.Contains(socket.socketTag))
            {
                myPs.ParticleSystem.Stop();
            }
        }
    }
}
