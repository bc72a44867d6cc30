/*
 * Spawns a mask when the food item on this same object is consumed: the mask is unparented,
 * activated and moved to the food item. The hovered character is recorded during drags, and both
 * subscriptions are removed in OnDestroy.
 */
using Dollhouse.Core;
using UnityEngine;
namespace Dollhouse.Extensions
{
    public class DHEMaskSpawn : DHMonoBehaviour
    {
        public DHDraggableObject maskToSpawn;

        private DHECharacterController charaterToPutOnMask;
        private void Start()
        {
             GetComponent<DHDraggableObject>().OnOverHoverDrag += HandleHoverDrag;
            GetComponent<DHEFoodItem>().OnConsumed += HandleConsumed;
        }

        private void HandleHoverDrag(object sender, DHHovering hovering)
        {
            charaterToPutOnMask = hovering.GetComponentInParent<DHECharacterController>();
        }

        private void HandleConsumed(object sender)
        {
            // Unparenting first keeps the mask in the scene when this object goes away, since it
            // is no longer a child of it.
            maskToSpawn.transform.parent = null;
            maskToSpawn.gameObject.SetActive(true);
            // The position is copied only when the sender is a DHEFoodItem; otherwise the mask
            // keeps its last world position.
            if (sender as DHEFoodItem) { 
                var thisfoodItem = (DHEFoodItem)sender;
                maskToSpawn.transform.position = thisfoodItem.transform.position;
            }
        }

        private void OnDestroy()
        {
            GetComponent<DHDraggableObject>().OnOverHoverDrag -= HandleHoverDrag;
            GetComponent<DHEFoodItem>().OnConsumed -= HandleConsumed;
        }
    }

}
