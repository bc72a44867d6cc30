/*
 * Relights the linked fire through FireUp whenever the socket on this object receives an object,
 * and also when an object is removed, because both events call the same handler.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEFirePlaceSocket : DHMonoBehaviour
    {

        public DHEFire fire;
        DHSocket sock;

        void Start()
        {
            sock = GetComponent<DHSocket>();

            sock.OnReceivedObject += HandleReceived;
            sock.OnRemovedObject += HandleReceived;
        }

        void HandleReceived(object sender, DHDraggableObject dho)
        {
            fire.FireUp();

        }

        void HandleRemoved(object sender, DHDraggableObject dho)
        {
        }

    }
}
