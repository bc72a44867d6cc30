/*
 * Issues a ticket on every third press by playing the ticket sound and having the spawner generate
 * an item.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;

    public class DHCMuseumTicketMachine : DHInteractive
    {
        public DHClickSpawner spawner;
        public AudioClip ticket;
        int numClicked;
        int maxNumClicked = 2;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            numClicked++;

            // The count must exceed 2, so presses 1 and 2 only count, and press 3 resets it to 0
            // and spawns.
            if (numClicked > maxNumClicked)
            {
                numClicked = 0;
                DHSoundManager.Instance.Play(ticket);
                spawner.GenerateNewItem();
            }
        }
    }
}
