/*
 * Shows how full a popcorn box is and keeps its spawner in step. popcornState raises the popcorn
 * sprite by step for each level above its starting height and sets the spawner's remaining item
 * count to match. Each spawned draggable lowers the level by one and tints every sprite under the
 * spawner's pool in the selected colour. Destroying the box's draggable resets the level to zero.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEPopcornBox : DHMonoBehaviour {
        
        public SpriteRenderer popcorn;
        public int currLevel = 0;

        public DHClickSpawner popcornSpawner;

        private float startY;
        /// <summary>
        /// Local height added per level, so level 5 sits 0.25 above startY.
        /// </summary>
        private float step = 0.05f;

        public enum whatPopCornIsSelected
        {
            blue,
            red,
            yellow
        };

        public whatPopCornIsSelected selectedPopcorn;
        
        void Start () {
            // startY must be captured before popcornState first moves the sprite.
            startY = popcorn.transform.localPosition.y;
            popcornSpawner.OnDraggableSpawned += HandleDraggableSpawned;
            GetComponent<DHDraggableObject>().OnDestroyEvent += HandleBoxDestroy;
        }

        private void HandleBoxDestroy(object sender)
        {
            currLevel = 0;
            popcornState(currLevel);
        }

        public void popcornState(int level)
        {
            // Levels above 5 change nothing: position, currLevel and itemsLeft all stay as they
            // were.
            if (level > 5) return;
            popcorn.transform.localPosition = new Vector3(popcorn.transform.localPosition.x, startY + level * step, popcorn.transform.localPosition.z);
            currLevel = level;
            // Example: level 3 puts the sprite at startY + 0.15 and leaves the spawner three
            // items.
            popcornSpawner.itemsLeft = (short)level;
            
        } 

        private void HandleDraggableSpawned(object sender, DHDraggableObject draggable)
        {
            currLevel--;
           
            if (selectedPopcorn == whatPopCornIsSelected.blue)
            {
                // The tint covers every sprite in the pool, not just the new draggable.
                foreach (SpriteRenderer a in popcornSpawner.poolTransform.GetComponentsInChildren<SpriteRenderer>())
                {
                    a.color = Color.blue;
                }
            }
            else if (selectedPopcorn == whatPopCornIsSelected.red)
            {
                foreach (SpriteRenderer a in popcornSpawner.poolTransform.GetComponentsInChildren<SpriteRenderer>())
                {
                    a.color = Color.red;
                }
            }

            else if (selectedPopcorn == whatPopCornIsSelected.yellow)
            {
                foreach (SpriteRenderer a in popcornSpawner.poolTransform.GetComponentsInChildren<SpriteRenderer>())
                {
                    a.color = Color.yellow;
                }
            }

            // When the last item is taken the spawner's collider is disabled, and popcornState
            // then sets itemsLeft to zero.
            if (currLevel == 0)
            {
                popcornSpawner.GetComponent<BoxCollider2D>().enabled = false;
            }

            
            popcornState(currLevel);
        }

        private void OnDestroy()
        {
            popcornSpawner.OnDraggableSpawned -= HandleDraggableSpawned;
        }
        
    }
}
