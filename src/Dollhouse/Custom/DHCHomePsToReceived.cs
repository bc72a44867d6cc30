/*
 * Moves a particle-system instantiater onto whatever draggable the socket receives, and back under
 * the socket when an object is removed or discarded. This makes the effect follow the socket's
 * contents. Start subscribes only when both references are set, and OnDestroy uses the same check
 * to unsubscribe.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{

    /// <summary>
    /// Star spawning encharted ps when something is in socket
    /// </summary>
    public class DHCHomePsToReceived : DHMonoBehaviour
    {
        public DHSocket socket;
        public DHEInstantiateParticleSystem psInstantiater;

        IEnumerator Start()
        {
            if (socket && psInstantiater)
            {
                socket.OnReceivedObject += Spawners_OnReceivedObject;
                socket.OnRemovedObject += Spawners_OnRemovedObject;
                // Discard reuses the removal handler, so both return the instantiater to the
                // socket.
                socket.OnDiscardObject += Spawners_OnRemovedObject;
            }
            yield return null;
        }

        private void Spawners_OnRemovedObject(object sender, DHDraggableObject draggable)
        {
            DHUtilities.SetParent(psInstantiater, socket);
        }

        private void Spawners_OnReceivedObject(object sender, DHDraggableObject draggable)
        {
            DHUtilities.SetParent(psInstantiater, draggable);
        }

        void OnDestroy()
        {
            if (socket && psInstantiater)
            {
                socket.OnReceivedObject -= Spawners_OnReceivedObject;
                socket.OnRemovedObject -= Spawners_OnRemovedObject;
                socket.OnDiscardObject -= Spawners_OnRemovedObject;
            }
        }
    }
}
