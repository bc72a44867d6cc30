/*
 * Makes a socket accept plates only. When a plate arrives, it turns off clicks on everything else
 * already in the socket and destroys whatever sits on that plate's own socket.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
    public class DHCPlateSocket : DHMonoBehaviour
    {
        DHSocket socket;

        void Start()
        {
            socket = GetComponent<DHSocket>();
            // All three subscriptions are removed again in OnDestroy.
            socket.draggableIgnoreInterogations += IgnoreDraggable;
            socket.OnReceivedObject += HandleRecieve;
            socket.OnRemovedObject += HandleRemove;
        }

        private void HandleRecieve(object sender, DHDraggableObject dho)
        {
            // Every item except the new arrival loses its collider, so only the newest plate stays
            // clickable.
            for (int i = 0; i < socket.Count; ++i)
            {
                if (socket.DraggablesList[i] != dho)
                {
                    socket.DraggablesList[i].SetCollider(false);
                }
            }

            // The plate is looked up below the received object, matching the check in
            // IgnoreDraggable.
            DHEPlate plate = dho.GetComponentInChildren<DHEPlate>();

            if (plate != null && plate.PlateSocket.Count > 0)
            {
                for (int i = 0; i < plate.PlateSocket.Count; ++i)
                {
                    plate.PlateSocket.DraggablesList[i].DestroyMe();
                }
            }
        }

        private void HandleRemove(object sender, DHDraggableObject dho)
        {

        }

        /// <summary>
        /// Returns false for draggables with a DHEPlate below them and true for all others; the
        /// socket calls it through draggableIgnoreInterogations.
        /// </summary>
        private bool IgnoreDraggable(DHDraggableObject dho, Vector2 pos)
        {
            if(dho.GetComponentInChildren<DHEPlate>() != null)
                return false;

            return true;

        }

        void OnDestroy()
        {
            if (socket != null)
            {
                socket.draggableIgnoreInterogations -= IgnoreDraggable;
                socket.OnReceivedObject -= HandleRecieve;
                socket.OnRemovedObject -= HandleRemove;
            }
        }

    }
}
