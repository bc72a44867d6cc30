/*
 * Tracks which DHHovering region lies under a point on the dragged object while the pointer is
 * held, and turns changes in that region into enter, exit, hold and drag events. Each hold call
 * asks the draggable's physics for the sensitives near targetPoint, picks one with
 * ISensitive.GetSensitive, and compares it with the region remembered from the previous call.
 * HoverTime counts the time spent over the same region and restarts at zero whenever the region
 * changes.
 */
using UnityEngine;

namespace Dollhouse.Core
{
    public class DHHoverDetect : DHInteractive
    {
        public Transform targetPoint;

        /// <summary>
        /// Radius of the search around targetPoint, passed to GetSensitivesUnderMe.
        /// </summary>
        [Range(0.05f, 0.5f)]
        public float castRadius;

        public event DelegateHovering OnOverHoverEnter;
        public event DelegateHovering OnOverHoverExit;
        public event DelegateHovering OnOverHoverHold;
        public event DelegateHovering OnOverHoverDrag;

        /// <summary>
        /// Drag events are raised only while a region is current, and they carry that region.
        /// </summary>
        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            if (currentHovering != null)
            {
                if (OnOverHoverDrag != null)
                {
                    OnOverHoverDrag(this, currentHovering);
                }
            }
        }

        /// <summary>
        /// Lets other code raise the hold event for any region, without changing currentHovering or
        /// hoverTime.
        /// </summary>
        public void CallOnOverHoverHold(DHHovering hover)
        {
            if (OnOverHoverHold != null)
            {
                OnOverHoverHold(this, hover);
            }
        }

        DHHovering currentHovering;

        float hoverTime;

        public float HoverTime
        {
            get
            {
                return hoverTime;
            }
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            var sensitives = GetObject<DHDraggableObject>().Physics.GetSensitivesUnderMe(targetPoint.transform.position, true, castRadius);
            var sensitive = ISensitive.GetSensitive(GetObject<DHDraggableObject>(), targetPoint.transform.position, sensitives);

            DHHovering hovering = null;
            if (sensitive is DHHovering)
                hovering = sensitive as DHHovering;

            // A sensitive that is not a DHHovering counts as null here, so moving onto one still
            // registers as a change.
            if (hovering != currentHovering)
            {
                hoverTime = 0f;

                // Exit fires for the old region before enter fires for the new one, and enter is
                // skipped when the new sensitive is not a hover region.
                if (sensitive != null)
                {
                    if (OnOverHoverExit != null && currentHovering != null)
                    {
                        OnOverHoverExit(this, currentHovering);
                    }

                    currentHovering = hovering as DHHovering;
                    if (OnOverHoverEnter != null && currentHovering != null)
                    {
                        OnOverHoverEnter(this, currentHovering);
                    }
                }
                else
                {
                    if (OnOverHoverExit != null)
                    {
                        OnOverHoverExit(this, currentHovering);
                    }

                    currentHovering = null;
                }
            }
            else if (currentHovering != null)
            {
                // Adds this frame's deltaTime on each repeated call, so for example three calls at
                // 0.02 s give a HoverTime of 0.06.
                hoverTime += Time.deltaTime;

                if (OnOverHoverHold != null)
                {
                    OnOverHoverHold(this, currentHovering);
                }
            }
        }
    }
}
