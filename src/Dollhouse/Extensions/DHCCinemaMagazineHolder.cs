/*
 * Shows the magazine sprite in the holder only while magazines are available, using the spawner's
 * out-of-items and have-items events to hide and show it. While the spawner is empty, the first
 * magazine placed in the delete socket shows the sprite again, and removing the last one hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHCCinemaMagazineHolder : DHMonoBehaviour
    {

        public DHClickSpawner magazineSpawner;
        public SpriteRenderer magazineInSocket;
        public DHSocket deleteMagazinesSocket;


        void Start()
        {
            magazineSpawner.OnRanOutOfItems += HandleOutOfMagazines;
            magazineSpawner.OnHaveItemsAgain += HandleAgainMagazines;
            deleteMagazinesSocket.OnReceivedObject += HandleReceivedObject;
            deleteMagazinesSocket.OnRemovedObject += HandleRemovedObject;
        }

        void HandleOutOfMagazines(object sender)
        {
            magazineInSocket.enabled = false;
        }

        void HandleAgainMagazines(object sender)
        {
            magazineInSocket.enabled = true;
        }

        void HandleReceivedObject(object sender, DHDraggableObject draggable)
        {
            // The sprite is shown only when the spawner is empty and the socket reports exactly
            // one child, so later drops change nothing.
            if (magazineSpawner.itemsLeft == 0)
                if (deleteMagazinesSocket.NumOfChilds == 1)
                    magazineInSocket.enabled = true;
        }


        void HandleRemovedObject(object sender, DHDraggableObject draggable)
        {
            // The removal case mirrors the drop case: with the spawner empty and the socket down
            // to zero children, the sprite is hidden.
            if (magazineSpawner.itemsLeft == 0)
                if (deleteMagazinesSocket.NumOfChilds == 0)
                    magazineInSocket.enabled = false;
        }

    }

}
