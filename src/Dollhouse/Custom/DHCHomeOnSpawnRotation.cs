/*
 * Sets this object's world rotation to newRotation whenever the spawner spawns a draggable, and
 * back to defaultRotation through two optional resetters. A click on the resetter clickable
 * restores the default at once. The resetter socket sets the new rotation when it receives a
 * draggable and restores the default once a removal or discard leaves it empty. OnDestroy
 * unsubscribes from whichever references are set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    /// <summary>
    /// Rotates spawned object to newRotation, use defaultRotation to reset back
    /// </summary>
    public class DHCHomeOnSpawnRotation : DHMonoBehaviour
    {
        public float defaultRotation;
        public float newRotation;
        public DHConstantSpawner mySpawner;
        public DHClickableObject resetterCliclable;
        public DHSocket resetterSocket;


        // Use this for initialization
        IEnumerator Start()
        {
            // Without a spawner the resetters are not hooked up either, since Start exits here.
            if (null == mySpawner)
            {
                yield break;
            }
            mySpawner.OnDraggableSpawned += MySpawner_OnDraggableSpawned;
            if (null != resetterCliclable)
            {
                resetterCliclable.OnPointerDown += Resetter_OnPointerDown;
            }
            if (null != resetterSocket)
            {
                resetterSocket.OnReceivedObject += ResetterSocket_OnReceivedObject;
                resetterSocket.OnRemovedObject += ResetterSocket_OnRemovedObject;
                // Discards are handled like removals, so either way of leaving can trigger the
                // reset.
                resetterSocket.OnDiscardObject += ResetterSocket_OnRemovedObject;

            }
            yield return null;
        }

        private void ResetterSocket_OnReceivedObject(object sender, DHDraggableObject draggable)
        {
            SetToNew();
        }

        private void ResetterSocket_OnRemovedObject(object sender, DHDraggableObject draggable)
        {
            DHSocket socket = sender as DHSocket;
            DHSocket socket_ = socket;
            // Only when the sender socket reports zero items does the default return; a sender
            // that isn't a DHSocket is ignored.
            if (null != socket && 0 >= socket_.Count)
            {
                SetToDefault();
            }
        }

        private void Resetter_OnPointerDown(object sender, Vector2 position)
        {
            SetToDefault();
        }

        private void MySpawner_OnDraggableSpawned(object sender, DHDraggableObject draggable)
        {
            SetToNew();
        }

        void SetToDefault()
        {
            WorldRotation = defaultRotation;
        }
        void SetToNew()
        {
            WorldRotation = newRotation;
        }

        void OnDestroy()
        {
            if (null != mySpawner)
            {
                mySpawner.OnDraggableSpawned -= MySpawner_OnDraggableSpawned;
            }
            if (null != resetterCliclable)
            {
                resetterCliclable.OnPointerDown -= Resetter_OnPointerDown;
            }
            if (null != resetterSocket)
            {
                resetterSocket.OnReceivedObject -= ResetterSocket_OnReceivedObject;
                resetterSocket.OnRemovedObject -= ResetterSocket_OnRemovedObject;
                resetterSocket.OnDiscardObject -= ResetterSocket_OnRemovedObject;

            }
        }
    }
}
