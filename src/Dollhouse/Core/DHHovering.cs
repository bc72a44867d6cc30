/*
 * A sensitive region tagged with a hover type that forwards every drag notification to ISensitive,
 * and on hold also raises OnDraggableHoldHover with the same sender, draggable and position. The
 * event fires after the base handling, so subscribers see the state the base class has already
 * updated.
 */
using UnityEngine;

namespace Dollhouse.Core
{
    public class DHHovering : ISensitive
    {
        [TagType(DHTagsDefinitions.TagCategory.Type.Hover)]
        public DHTagsDefinitions.SensitiveType hoverTag;

        public event DelegatePositionedDraggable OnDraggableHoldHover;

        public override void DragOverRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            base.DragOverRegion(sender, draggable, position);
        }

        public override void DropOverRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            base.DropOverRegion(sender, draggable, position);
        }

        public override void EnterRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            base.EnterRegion(sender, draggable, position);
        }

        public override void HoldOverRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            base.HoldOverRegion(sender, draggable, position);

            if (OnDraggableHoldHover != null)
            {
                OnDraggableHoldHover(sender, draggable, position);
            }
        }

        public override void LeaveRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            base.LeaveRegion(sender, draggable, position);
        }
    }
}
