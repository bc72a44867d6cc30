/*
 * Accepts a dragged object only while this target holds fewer children than maxAcceptedItems, the
 * object's identifier matches one in IDList and the object lies within the target's radius.
 */
using Dollhouse.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHESimpleSensitiveTargetLists : DHSensitiveTargetBase
    {
        public List<DHIdentifierHolder> IDList;

        public int maxAcceptedItems = 1;

        /// <summary>
        /// With the default of 1 only an empty target accepts. An object without an identifier, or
        /// an empty IDList, is always rejected.
        /// </summary>
        public override bool ValidateDraggable(DHDraggableObject draggable, Vector2 pointerPosition)
        {
            DHIdentifier id = DHUtilities.GetIdentifier((Component)draggable);
            if (id != null && transform.childCount < maxAcceptedItems)
            {
                foreach (var identifier in IDList)
                {
                    if (identifier.ID == id.ID && IsDraggableInRadius(draggable, pointerPosition))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
