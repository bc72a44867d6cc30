/*
 * Limits how stackable objects behave in its DHSocket. The ShouldIgnore check, registered in
 * Awake, makes the socket ignore a draggable whose stack holds more than maxNumberOfStack items.
 * An object received by the socket has its canStack flag turned off, and the flag is turned back
 * on when the object is removed.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{   
    [RequireComponent(typeof(DHSocket))]
    public class DHEStackSocket : DHMonoBehaviour
    {
        /// <summary>
        /// Maximum number of stackable objects that may reside in socket
        /// </summary>
        public int maxNumberOfStack;

        DHSocket socket;

        void Awake()
        {
            // RequireComponent makes Unity add a DHSocket to this object, which the subscriptions
            // here and in Start use.
            Fill(ref socket);
            socket.draggableIgnoreInterogations += ShouldIgnore;
        }

        void Start()
        {
            socket.OnReceivedObject += HandleReceived;
            socket.OnRemovedObject += HandleRemoved;
        }

        void HandleReceived(object sender, DHDraggableObject dho)
        {
           
            if (null != dho.GetComponent<Extensions.DHEStackable>())
                dho.GetComponent<Extensions.DHEStackable>().canStack = false;
        }
        void HandleRemoved(object sender, DHDraggableObject dho)
        {
            
            if(null != dho.GetComponent<Extensions.DHEStackable>())
                dho.GetComponent<Extensions.DHEStackable>().canStack = true;
        }

      

        bool ShouldIgnore(DHDraggableObject draggable, Vector2 position)
        {
            DHEStackable stk = draggable.GetComponent<DHEStackable>();
            // The comparison is strict: with a maximum of 2, a stack count of 2 is accepted and 3
            // is ignored.
            if (null != stk && stk.stack.Count > maxNumberOfStack)
                return true;
            return false;
        }

        void OnDestroy()
        {
            // Only the handlers added in Start are removed here; the ShouldIgnore subscription
            // made in Awake stays on the socket.
            socket.OnReceivedObject -= HandleReceived;
            socket.OnRemovedObject -= HandleRemoved;
        }
    }
}
