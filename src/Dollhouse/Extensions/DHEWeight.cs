/*
 * Tilts a target transform about z to a random angle from -30 to 50 degrees when the socket on
 * this object receives something, and resets it to zero on removal. The socket handlers are hooked
 * up in Start.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEWeight : DHMonoBehaviour
    {
        [TargetType(typeof(Transform))]
        public RComponent rotateThis;

        DHSocket sock;

        void Start()
        {
            sock = GetComponent<DHSocket>();

            sock.OnReceivedObject += HandleReceived;
            sock.OnRemovedObject += HandleRemoved;
        }

        void HandleReceived(object sender, DHDraggableObject dho)
        {
            rotateThis.GetTarget<Transform>().localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-30f, 50f));
        }

        void HandleRemoved(object sender, DHDraggableObject dho)
        {
            rotateThis.GetTarget<Transform>().localEulerAngles = new Vector3(0f, 0f, 0f);
        }
    }
}
