using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// A sensitive object is required. It's an abstract class.
    /// Serves has fundation to how you interact with clicki-clicky
    /// games.
    /// </summary>
    /// <seealso cref="Dollhouse.Core.DHSocket"/>
    /// <seealso cref="Dollhouse.Core.DHHovering"/>
    /// <seealso cref="Dollhouse.Core.DHClickableObject"/>
    /// <seealso cref="Dollhouse.Core.DHDraggableObject"/>
    public abstract class ISensitive : IRequireOrderAndLayerUpdate
    {
        /// <summary>
        /// Holds the data of a sensed object.
        /// </summary>
        public class HoveringData
        {
            /// <summary>
            /// In one of the overlaps?
            /// </summary>
            public DHSensitiveTargetBase activeTarget;

            /// <summary>
            /// Total hover time.
            /// </summary>
            public float hoverTime;

            /// <summary>
            /// Hovering position.
            /// </summary>
            public Vector2 pointerPosition;
        }

        /// <summary>
        /// An optimization so we don't constantly compare the colliders.
        /// And the sense objects which are dragging on top.
        /// </summary>
        protected Collider2D eventCollider;

        /// <summary>
        /// The objects thats hoovering.
        /// </summary>
        protected Dictionary<DHDraggableObject, HoveringData> sensedObjects = new Dictionary<DHDraggableObject, HoveringData>();

        protected List<DHSensitiveTargetBase> sensitiveTargets = new List<DHSensitiveTargetBase>();

        public ObjectInterogation<DHDraggableObject, Vector2> draggableIgnoreInterogations = new ObjectInterogation<DHDraggableObject, Vector2>();

        public float GetHoverTime(DHDraggableObject draggable)
        {
            HoveringData hoverData = GetHoverData(draggable);

            if (hoverData != null)
            {
                return hoverData.hoverTime;

            }

            return 0f;
        }

        /// <summary>
        /// Force all derived classes to use Awake. If they need
        /// a one off alternative awake, just use a coroutine.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Grab
            GetComponentsInChildren(sensitiveTargets);

            draggableIgnoreInterogations += ShouldIgnoreDraggable;
        }

        protected DHSensitiveTargetBase GetTarget(DHDraggableObject draggable)
        {
            foreach (DHSensitiveTargetBase sensitiveTarget in sensitiveTargets)
            {
                if(sensitiveTarget.ShouldValidate(this) && sensitiveTarget.ValidateDraggable(draggable, (Vector2)sensitiveTarget.transform.position + new Vector2(0f, sensitiveTarget.yOffset)))
                {
                    return sensitiveTarget;
                }
            }

            return null;
        }

        protected bool ShouldIgnoreDraggable(DHDraggableObject draggable, Vector2 position)
        {
            if (sensitiveTargets != null && sensitiveTargets.Count > 0)
            {
                foreach (DHSensitiveTargetBase sensitiveTarget in sensitiveTargets)
                {
                    if (sensitiveTarget.ShouldValidate(this))
                    {
                        if(sensitiveTarget.ValidateDraggable(draggable, position))
                        {
                            if(sensedObjects.ContainsKey(draggable))
                            {
                                sensedObjects[draggable].activeTarget = sensitiveTarget;
                            }

                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        public Dictionary<DHDraggableObject, HoveringData> GetSensedObjects()
        {
            return this.sensedObjects;
        }

        /// <summary>
        /// This method is called every frame a DHDraggableObject is dragged over this ISensitive.
        /// Keep in mind that Dragging starts once you touch the draggable object and ends when you drop it.
        /// However, every frame that the object is picked up and moved counts as dragging.
        /// </summary>
        /// <param name="sender">DHDraggableObject or DHSocket that is dragged over this ISensitive.</param>
        /// <param name="draggable">DHDraggableObject dragged over this sensitive.</param>
        /// <param name="position">Position of pointer at the time of the event.</param>
        public virtual void DragOverRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
        }

        /// <summary>
        /// This method is called every frame a DHDraggableObject is dragged over this ISensitive WITHOUT moving.
        /// </summary>
        /// <param name="sender">DHDraggableObject or DHSocket that is dragged over this ISensitive.</param>
        /// <param name="draggable">DHDraggableObject dragged over this sensitive.</param>
        /// <param name="position">Position of pointer at the time of the event.</param>
        public virtual void HoldOverRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            HoveringData hoverData = GetHoverData(draggable);

            if (hoverData != null)
            {
                hoverData.hoverTime += Time.deltaTime;
                hoverData.pointerPosition = position;
            }
        }

        /// <summary>
        /// This method is called when a DHDraggableObject is dragged over this ISensitive and dropped
        /// (letting go of the item while holding it) when inside its colliders area.
        /// </summary>
        /// <param name="sender">DHDraggableObject or DHSocket that is dragged over this ISensitive.</param>
        /// <param name="draggable">DHDraggableObject dragged over this sensitive.</param>
        /// <param name="position">Position of pointer at the time of the event.</param>
        public virtual void DropOverRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
        }

        /// <summary>
        /// This method is called when a DHDraggableObject is dragged into this ISensitive's colliders area.
        /// It starts tracking the hover data and picks the matching sensitive target.
        /// </summary>
        /// <param name="sender">DHDraggableObject or DHSocket that is dragged over this ISensitive.</param>
        /// <param name="draggable">DHDraggableObject dragged over this sensitive.</param>
        /// <param name="position">Position of pointer at the time of the event.</param>
        public virtual void EnterRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            sensedObjects.Add(draggable, new HoveringData
            {
                hoverTime = 0f
            });

            foreach (DHSensitiveTargetBase sensitiveTarget in sensitiveTargets)
            {
                if (sensitiveTarget.ShouldValidate(this) && sensitiveTarget.ValidateDraggable(draggable, position))
                {
                    if (sensedObjects.ContainsKey(draggable))
                    {
                        sensedObjects[draggable].activeTarget = sensitiveTarget;
                    }
                }
            }
        }

        /// <summary>
        /// This method is called when a DHDraggableObject is dragged over this ISensitive and then leaves
        /// its colliders area. This is not a very common event, but happens when items are dropped outside
        /// of the colliders or when a DHDraggableObject has been set to be DHDraggableState.OutOfBorder.
        /// </summary>
        /// <param name="sender">DHDraggableObject or DHSocket that is dragged over this ISensitive.</param>
        /// <param name="draggable">DHDraggableObject dragged over this sensitive.</param>
        /// <param name="position">Position of pointer at the time of the event.</param>
        public virtual void LeaveRegion(object sender, DHDraggableObject draggable, Vector2 position)
        {
            sensedObjects.Remove(draggable);
        }

        /// <summary>
        /// Gets the hover data of a sensed DHDraggableObject.
        /// </summary>
        /// <param name="draggable">DHDraggableObject dragged over this sensitive.</param>
        /// <returns>The hover data, or null if the draggable isn't sensed.</returns>
        public HoveringData GetHoverData(DHDraggableObject draggable)
        {
            HoveringData hoverData = null;

            sensedObjects.TryGetValue(draggable, out hoverData);

            return hoverData;
        }

        private static bool FrontFirst(object caller, ISensitive current, ISensitive test)
        {
            if (current == null)
            {
                return true;
            }

            if (current.transform.parent == test.transform.parent || current.transform.parent == test.transform)
            {
                DHDraggableObject caller_draggable = caller as DHDraggableObject;

                if (caller_draggable != null)
                {
                    DHSocket sock = test as DHSocket;
                    DHHovering hover = test as DHHovering;

                    DHSocket currSock = current as DHSocket;
                    DHHovering currHover = current as DHHovering;

                    bool currIsNothing = currSock == null && currHover == null;

                    bool ignoreTags = true;

                    // If the draggable contains the currently selected one, then set ignore to false. 
                    // Since it doesn't matter if we're checking againts a identical one.
                    if (currSock != null && caller_draggable.ContainsSocketTag(currSock.socketTag) != null)
                    {
                        ignoreTags = false;
                    }

                    if (currHover != null && caller_draggable.ContainsHoverTag(currHover.hoverTag) != null)
                    {
                        ignoreTags = false;
                    }

                    // Draggable vs Socket, and that TestSocket has the draggables tag.
                    if (sock != null)
                    {
                        if (caller_draggable.ContainsSocketTag(sock.socketTag) != null)
                        {
                            if (currIsNothing || ignoreTags || DHUtilities.IsAInFront(sock.SortingGroup, current.SortingGroup)) //Draggable vs Socket, and the draggable contains the tag
                            {
                                return true;
                            }
                        }
                    }
                    // Draggable vs Hover, and that TestHover has the draggables tag.
                    else if (hover != null && caller_draggable.ContainsHoverTag(hover.hoverTag) != null)
                    {
                        //Draggable vs Hover, and the draggable contains the tag
                        if (currIsNothing || ignoreTags || DHUtilities.IsAInFront(hover.SortingGroup, current.SortingGroup))
                        {
                            return true;
                        }
                    }
                }
            }
            // Check if we're in front, and failing to be the front we're okay with Draggables being forced onto a socket
            // regardless.
            else if (DHUtilities.IsAInFront(test.SortingGroup, current.SortingGroup))
            {
                return true;
            }

            return false;
        }

        public static ISensitive GetSensitive(object caller, Vector2 position, List<ISensitive> sensitives)
        {
            if (sensitives.Count == 0)
            {
                return null;
            }

            // Choose which one have the higher z-index.
            ISensitive chosen = null;
            bool isDraggable = caller.GetType() == typeof(DHDraggableObject);

            foreach (ISensitive sensitive in sensitives)
            {
                // We need to ignore this draggable like if we were to click on the background for example.
                if (isDraggable)
                {
                    if (sensitive.draggableIgnoreInterogations.Invoke((DHDraggableObject)caller, position))
                        continue;
                }


                if (FrontFirst(caller, chosen, sensitive))
                {
                    chosen = sensitive;
                }
            }

            return chosen;
        }
    }
}
