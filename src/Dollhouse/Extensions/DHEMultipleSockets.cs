/*
 * Holds two sensitive targets for dragged objects: one matches by identifier, the other caps how
 * many children it holds.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{

    public class DHEMultipleSocketPositionWithID : DHSensitiveTargetBase
    {
        public DHIdentifierHolder ID;
        public override bool ValidateDraggable(DHDraggableObject draggable, Vector2 pointerPosition)
        {
            DHIdentifier draggableIdentifier = draggable.GetIdentifier();
            // A draggable without an identifier is always rejected.
            if (draggableIdentifier != null && ID.ID == draggableIdentifier.ID)
            {
                return true;
            }
            return false;
        }
    }

    public class DHEMultipleSocketTarget : DHSensitiveTargetBase {

        public int maxAcceptedItems = 1;
        public override bool ValidateDraggable(DHDraggableObject draggable, Vector2 pointerPosition)
        {
            // The cap counts every direct child of this object. With the default of 1, once one
            // child is present every further draggable is rejected, even inside the radius.
            if (IsDraggableInRadius(draggable, pointerPosition) && gameObject.transform.childCount < maxAcceptedItems)  {

                return true;
            }
            return false;
        }
    }
}
