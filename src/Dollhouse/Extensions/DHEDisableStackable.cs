/*
 * Switches a stackable off while a socket holds anything and back on once the socket is empty.
 * Start waits frame by frame until both references are assigned, then subscribes to the socket's
 * receive, remove and discard events.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEDisableStackable : DHMonoBehaviour
    {
        [TargetType(typeof(DHEStackable))] public RComponent stackable;
        [TargetType(typeof(DHSocket))] public RComponent socket;

        DHEStackable myStackable;
        DHSocket mySocket;

        IEnumerator Start()
        {
            while (!stackable.IsAssigned())
            {
                yield return null;
            }
            myStackable = stackable.GetTarget<DHEStackable>();

            while (!socket.IsAssigned())
            {
                yield return null;
            }
            mySocket = socket.GetTarget<DHSocket>();

            // A null target after assignment stops here with a log, so no handlers are attached.
            if (null == mySocket)
            {
                print("DHEDisableStack socket is null");
                yield break;
            }
            if (null == myStackable)
            {
                print("DHEDisableStack stackable is null");
                yield break;
            }

            mySocket.OnReceivedObject += HandleReceivedObject;
            mySocket.OnRemovedObject += HandleRemovedObject;
            mySocket.OnDiscardObject += HandleRemovedObject;
            yield return null;
        }

        void HandleReceivedObject(object sender, DHDraggableObject draggable)
        {
            if (0 < mySocket.Count)
            {
                myStackable.canStack = false;
            }
        }

        void HandleRemovedObject(object sender, DHDraggableObject draggable)
        {
            // Only the last removal re-enables stacking; with two items, taking one out leaves
            // Count at 1 and canStack false.
            if (mySocket.Count == 0)
            {
                myStackable.canStack = true;
            }
        }

        void OnDestroy()
        {
            // Removing handlers that were never added does nothing, which covers a Start that
            // stopped early.
            if (null != mySocket)
            {
                mySocket.OnReceivedObject -= HandleReceivedObject;
                mySocket.OnRemovedObject -= HandleRemovedObject;
                mySocket.OnDiscardObject -= HandleRemovedObject;
            }
        }
    }
}
