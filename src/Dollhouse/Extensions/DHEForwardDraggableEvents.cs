/*
 * Relays every interaction event this object receives to another draggable, through the static
 * Simulate methods on DHDraggableObject, so that draggable reacts as if it had been handled
 * directly. The target is the inspector-assigned simulationTarget if set. Otherwise it is the
 * first draggable held by a child socket, which Start looks up once. Each handler resolves the
 * target again, stores it in draggable, returns quietly when there is none, and otherwise passes
 * this object as the source instead of the original sender.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEForwardDraggableEvents : DHInteractive
    {
        /// <summary>
        /// When assigned, this object receives every forwarded event, and Start never searches for
        /// a child socket.
        /// </summary>
        public DHDraggableObject simulationTarget;

        /// <summary>
        /// Looked up only in Start, and only when simulationTarget is null. The first draggable it
        /// holds becomes the fallback target.
        /// </summary>
        private DHSocket socket;

        /// <summary>
        /// Overwritten at the start of every handler with the target resolved then. It stays null
        /// after a handler finds no target.
        /// </summary>
        private DHDraggableObject draggable;

        private void Start()
        {
            // The search runs only here, so a socket parented later is never seen. A
            // simulationTarget cleared after Start also gets no socket fallback.
            if (simulationTarget == null)
            {
                socket = GetComponentInChildren<DHSocket>();
            }
        }

        /// <summary>
        /// Resolves the target in priority order: first the assigned field, then index 0 of the
        /// child socket's list. Returns null when neither exists or the socket is empty.
        /// </summary>
        private DHDraggableObject GetSimulationTarget()
        {
            // Uses Unity's object truth test, so an assigned object that has been destroyed falls
            // through to the socket path.
            if (simulationTarget)
                return simulationTarget;

            if (socket == null)
                return null;

            // Checked before indexing, so an empty socket yields null instead of an out-of-range
            // access.
            if (socket.Count == 0)
                return null;

            return socket.DraggablesList[0];
        }

        /// <summary>
        /// Every handler below follows this shape. It resolves the target now rather than reusing
        /// an earlier one, so a draggable swapped into the socket between events receives the next
        /// event. It returns if there is nothing to forward. Then it calls the matching Simulate
        /// method with this object in place of sender.
        /// </summary>
        protected override void OnAir(object sender)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnAir(draggable, this);
        }

        protected override void OnGroundDroped(object sender, Collision2D collision)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnGroundDroped(draggable, this, collision);
        }

        protected override void OnGroundPlaced(object sender, Collider2D collision)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnGroundPlaced(draggable, this, collision);
        }

        protected override void OnOverHoverDrag(object sender, DHHovering hover)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverHoverDrag(draggable, this, hover);
        }

        protected override void OnOverHoverEnter(object sender, DHHovering hover)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverHoverEnter(draggable, this, hover);
        }

        protected override void OnOverHoverExit(object sender, DHHovering hover)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverHoverExit(draggable, this, hover);
        }

        protected override void OnOverHoverHold(object sender, DHHovering hover)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverHoverHold(draggable, this, hover);
        }

        protected override void OnOverHoverUp(object sender, DHHovering hover)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverHoverUp(draggable, this, hover);
        }

        /// <summary>
        /// The socket parameter hides the field of the same name. The socket forwarded is the one
        /// the event concerns, not the child socket used to find the target.
        /// </summary>
        protected override void OnOverSocketDrag(object sender, DHSocket socket)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverSocketDrag(draggable, this, socket);
        }

        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverSocketEnter(draggable, this, socket);
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverSocketExit(draggable, this, socket);
        }

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverSocketHold(draggable, this, socket);
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverSocketRecieve(draggable, this, socket);
        }

        protected override void OnOverSocketUp(object sender, DHSocket socket)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnOverSocketUp(draggable, this, socket);
        }

        /// <summary>
        /// Pointer events pass the position on unchanged, so the target receives the same
        /// coordinates this object was given.
        /// </summary>
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnPointerDown(draggable, this, position);
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnPointerDrag(draggable, this, position);
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnPointerHold(draggable, this, position);
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnPointerUp(draggable, this, position);
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnRemovedFromSocket(draggable, this, socket);
        }

        protected override void OnTapped(object sender, Vector2 position)
        {
            draggable = GetSimulationTarget();

            if (draggable == null)
            {
                return;
            }

            DHDraggableObject.SimulateOnTapped(draggable, this, position);
        }
    }
}
