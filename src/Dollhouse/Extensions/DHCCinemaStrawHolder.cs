/*
 * Keeps the straw sprites in step with straws taken from and returned to this holder's
 * DHClickSpawner. strawToDisable is the index of the highest straw still shown: each spawn hides
 * that sprite and moves the index down, and each return moves it up and shows the sprite.
 */
using Dollhouse.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHCCinemaStrawHolder : DHInteractive
    {
        public DHClickSpawner strawSpawner;

        public List<SpriteRenderer> strawSprites;


        /// <summary>
        /// Must be -1 or a valid index into strawSprites; the default 7 is the last index of an
        /// eight-sprite list.
        /// </summary>
        public short strawToDisable = 7;

        void Start()
        {
            // Replaces any inspector value with the DHClickSpawner on this object.
            strawSpawner = GetComponent<DHClickSpawner>();
            strawSpawner.OnDraggableSpawned += HandleDraggableSpawned;
            strawSpawner.OnDraggableAdded += HandleDraggableAdded;
        }

        void HandleDraggableSpawned(object sender, DHDraggableObject draggable)
        {
            // With the default 7, three spawns hide sprites 7, 6 and 5 and leave the index at 4.
            // At -1 further spawns hide nothing, and a return then shows sprite 0.
            if (strawToDisable != -1)
            {
                strawSprites[strawToDisable].enabled = false;
                strawToDisable--;
            }
        }

        void HandleDraggableAdded(object sender, DHMonoBehaviour target)
        {
            if (strawToDisable + 1 < strawSprites.Count)
            {
                strawToDisable++;
                strawSprites[strawToDisable].enabled = true;
            }
        }

        void OnDestroy()
        {
            strawSpawner.OnDraggableSpawned -= HandleDraggableSpawned;
            strawSpawner.OnDraggableAdded -= HandleDraggableAdded;
        }
    }
}
