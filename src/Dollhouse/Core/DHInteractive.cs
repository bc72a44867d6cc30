/*
 * Finds an object's input source and subscribes its own virtual handlers to that source's events,
 * so subclasses react to pointer, socket, hover and ground events by overriding only the handlers
 * they need. Awake fills eventsObject through Fill and then checks its runtime type. A
 * DHDraggableObject or subclass gets all of its pointer, tap, socket, hover and ground events
 * wired, while a DHClickableObject or subclass gets only the four pointer events. OnDestroy
 * removes exactly the same set. Subclasses that override Awake or OnDestroy must call the base
 * versions to keep subscription and cleanup paired.
 */
using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// Base class that forwards the events of a draggable or clickable object to overridable callbacks.
    /// </summary>
    public abstract class DHInteractive : DHMonoBehaviour
    {
        /// <summary>
        /// The input source resolved by Fill; while it is null, no handlers are wired.
        /// </summary>
        private IInput eventsObject;

        #region MonoBehaviour callbacks
        protected virtual void Awake()
        {
            if (eventsObject == null)
            {
                // If Fill returns false, Awake stops and nothing is subscribed.
                if (!Fill(ref eventsObject))
                {
                    return;
                }
            }

            System.Type type = eventsObject.GetType();
            // Comparing the exact type and using IsSubclassOf matches the class and every class
            // derived from it; any other IInput type gets no handlers.
            if (type == typeof(DHDraggableObject) || type.IsSubclassOf(typeof(DHDraggableObject)))
            {
                DHDraggableObject eObject = (DHDraggableObject)eventsObject;

                eObject.OnPointerDown += OnPointerDown;
                eObject.OnPointerDrag += OnPointerDrag;
                eObject.OnPointerHold += OnPointerHold;
                eObject.OnPointerUp += OnPointerUp;
                eObject.OnTapped += OnTapped;

                eObject.OnOverSocketDrag += OnOverSocketDrag;
                eObject.OnOverSocketEnter += OnOverSocketEnter;
                eObject.OnOverSocketExit += OnOverSocketExit;
                eObject.OnOverSocketHold += OnOverSocketHold;
                eObject.OnOverSocketRecieve += OnOverSocketRecieve;
                eObject.OnOverSocketUp += OnOverSocketUp;
                eObject.OnRemovedFromSocket += OnRemovedFromSocket;

                eObject.OnOverHoverDrag += OnOverHoverDrag;
                eObject.OnOverHoverEnter += OnOverHoverEnter;
                eObject.OnOverHoverExit += OnOverHoverExit;
                eObject.OnOverHoverHold += OnOverHoverHold;
                eObject.OnOverHoverUp += OnOverHoverUp;

                eObject.OnGroundDroped += OnGroundDroped;
                eObject.OnGroundPlaced += OnGroundPlaced;
                eObject.OnAir += OnAir;
            }
            else if (type == typeof(DHClickableObject) || type.IsSubclassOf(typeof(DHClickableObject)))
            {
                // Clickable sources expose only pointer events, so the socket, hover, tap and
                // ground handlers are never called for them.
                DHClickableObject eObject = (DHClickableObject)eventsObject;
                eObject.OnPointerDown += OnPointerDown;
                eObject.OnPointerHold += OnPointerHold;
                eObject.OnPointerDrag += OnPointerDrag;
                eObject.OnPointerUp += OnPointerUp;
            }
        }
        /// <summary>
        /// Mirrors Awake handler for handler against the same eventsObject instance, so no
        /// subscription outlives this component.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (eventsObject == null)
            {
                return;
            }

            System.Type type = eventsObject.GetType();
            if (type == typeof(DHDraggableObject) || type.IsSubclassOf(typeof(DHDraggableObject)))
            {
                DHDraggableObject eObject = (DHDraggableObject)eventsObject;

                eObject.OnPointerDown -= OnPointerDown;
                eObject.OnPointerDrag -= OnPointerDrag;
                eObject.OnPointerHold -= OnPointerHold;
                eObject.OnPointerUp -= OnPointerUp;
                eObject.OnTapped -= OnTapped;

                eObject.OnOverSocketDrag -= OnOverSocketDrag;
                eObject.OnOverSocketEnter -= OnOverSocketEnter;
                eObject.OnOverSocketExit -= OnOverSocketExit;
                eObject.OnOverSocketHold -= OnOverSocketHold;
                eObject.OnOverSocketRecieve -= OnOverSocketRecieve;
                eObject.OnOverSocketUp -= OnOverSocketUp;
                eObject.OnRemovedFromSocket -= OnRemovedFromSocket;

                eObject.OnOverHoverDrag -= OnOverHoverDrag;
                eObject.OnOverHoverEnter -= OnOverHoverEnter;
                eObject.OnOverHoverExit -= OnOverHoverExit;
                eObject.OnOverHoverHold -= OnOverHoverHold;
                eObject.OnOverHoverUp -= OnOverHoverUp;

                eObject.OnGroundDroped -= OnGroundDroped;
                eObject.OnGroundPlaced -= OnGroundPlaced;
                eObject.OnAir -= OnAir;
            }
            else if (type == typeof(DHClickableObject) || type.IsSubclassOf(typeof(DHClickableObject)))
            {
                DHClickableObject eObject = (DHClickableObject)eventsObject;
                eObject.OnPointerDown -= OnPointerDown;
                eObject.OnPointerHold -= OnPointerHold;
                eObject.OnPointerDrag -= OnPointerDrag;
                eObject.OnPointerUp -= OnPointerUp;
            }
        }
        #endregion

        #region Input And Collider Callbacks
        /// <summary>
        /// Every default handler is empty, so a subclass overrides only the events it cares about.
        /// </summary>
        protected virtual void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected virtual void OnPointerDown(object sender, Vector2 position)
        {
        }

        protected virtual void OnPointerHold(object sender, Vector2 position)
        {
        }

        protected virtual void OnPointerDrag(object sender, Vector2 position)
        {
        }

        protected virtual void OnTapped(object sender, Vector2 position)
        {
        }

        protected virtual void OnOverSocketUp(object sender, DHSocket socket)
        {
        }

        protected virtual void OnOverSocketRecieve(object sender, DHSocket socket)
        {
        }

        protected virtual void OnOverSocketHold(object sender, DHSocket socket)
        {
        }

        protected virtual void OnOverSocketExit(object sender, DHSocket socket)
        {
        }

        protected virtual void OnOverSocketEnter(object sender, DHSocket socket)
        {
        }

        protected virtual void OnOverSocketDrag(object sender, DHSocket socket)
        {
        }

        protected virtual void OnRemovedFromSocket(object sender, DHSocket socket)
        {
        }

        protected virtual void OnOverHoverUp(object sender, DHHovering hover)
        {
        }

        protected virtual void OnOverHoverHold(object sender, DHHovering hover)
        {
        }

        protected virtual void OnOverHoverExit(object sender, DHHovering hover)
        {
        }

        protected virtual void OnOverHoverEnter(object sender, DHHovering hover)
        {
        }

        protected virtual void OnOverHoverDrag(object sender, DHHovering hover)
        {
        }

        protected virtual void OnGroundDroped(object sender, Collision2D collision)
        {
        }

        protected virtual void OnGroundPlaced(object sender, Collider2D collision)
        {
        }

        protected virtual void OnAir(object sender)
        {
        }
        #endregion

        #region Public Interface
        /// <summary>
        /// Resolves the source lazily if Awake has not filled it. The cast throws
        /// InvalidCastException when the source is not a T, and gives null for a reference type T
        /// if eventsObject is still null.
        /// </summary>
        public T GetObject<T>()
        {
            if (eventsObject == null)
            {
                Fill(ref eventsObject);
            }

            return (T)eventsObject;
        }

        /// <summary>
        /// Unlike GetObject, this never calls Fill, so it hands back whatever eventsObject
        /// currently holds.
        /// </summary>
        public void FillInteractiveObject<T>(ref T ob) 
        {
            ob = (T)eventsObject;
        }

        /// <summary>
        /// Lets a DHInteractive stand in where a DHDraggableObject or DHClickableObject is
        /// expected; it goes through GetObject, so a source of the other kind throws on the cast.
        /// </summary>
        public static implicit operator DHDraggableObject(DHInteractive interactive)
        {
            return interactive.GetObject<DHDraggableObject>();
        }
        public static implicit operator DHClickableObject(DHInteractive interactive)
        {
            return interactive.GetObject<DHClickableObject>();
        }
        #endregion
    }
}
