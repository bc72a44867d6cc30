// Stand-in for UnityEngine.EventSystems (not Unity): EventSystem, pointer event data and handler interfaces; taps from Input go to the topmost UI Graphic under the pointer.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
        public bool IsDestroyed() { return this == null; }
    }

    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;
        private bool m_Used;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public bool used { get { return m_Used; } }
        public void Use() { m_Used = true; }
        public void Reset() { m_Used = false; }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            pointerId = -1;
            eligibleForClick = false;
            useDragThreshold = true;
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        /// <summary>
        /// Setting pointerPress directly leaves lastPress as it was; only StandInSetPress updates
        /// it, and only from a non-null press, whereas Unity's pointerPress setter moves the
        /// previous value into lastPress on every change.
        /// </summary>
        public GameObject lastPress { get; private set; }
        public GameObject pointerDrag { get; set; }

        // The camera of the canvas under the pointer at press time (none for an overlay canvas).
        public Camera pressEventCamera { get; internal set; }
        public Camera enterEventCamera { get; internal set; }

        public bool IsPointerMoving() { return delta.x != 0f || delta.y != 0f; }

        internal void StandInSetPress(GameObject press)
        {
            if (pointerPress != null)
                lastPress = pointerPress;
            pointerPress = press;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_All = new List<EventSystem>();
        private static EventSystem s_Current;
        // Presses in progress by finger id.
        private static readonly Dictionary<int, PointerEventData> s_Presses = new Dictionary<int, PointerEventData>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_SendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;
        private GameObject m_CurrentSelected;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StandInInit()
        {
            StandIn.Host.BeforeUpdate += StandInProcess;
        }

        internal override void StandInAttached()
        {
            base.StandInAttached();
            s_All.Add(this);
        }

        internal override void StandInDetached()
        {
            base.StandInDetached();
            s_All.Remove(this);
        }

        internal static void StandInReset()
        {
            s_All.Clear();
            s_Current = null;
            s_Presses.Clear();
        }

        private static bool Live(EventSystem e) { return e != null && e.enabled && e.gameObject.activeInHierarchy; }

        // The set one while it is active, else the first active EventSystem.
        public static EventSystem current
        {
            get
            {
                if (Live(s_Current))
                    return s_Current;
                foreach (EventSystem e in s_All)
                    if (Live(e))
                        return e;
                return null;
            }
            set { s_Current = value; }
        }

        /// <summary>
        /// These three are only stored: nothing is selected at start and no navigation or drag
        /// events go out here, while Unity applies the first selection on start and its input
        /// module uses the other two.
        /// </summary>
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public bool sendNavigationEvents { get { return m_SendNavigationEvents; } set { m_SendNavigationEvents = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        /// <summary>
        /// Always false, as selecting here only stores the object and sends no select or deselect
        /// events; Unity's SetSelectedGameObject sends them and reports true while doing so.
        /// </summary>
        public bool alreadySelecting { get { return false; } }

        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_CurrentSelected = selected; }

        // Whether the pointer (the touch with that finger id, else the mouse position) is over a UI object with a raycast target.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        /// <summary>
        /// Raycasts afresh at the pointer's current position; Unity answers from the input module's
        /// pointer data of its last update instead.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Camera cam;
            return StandInRaycast(PointerPosition(pointerId), out cam) != null;
        }

        private static Vector2 PointerPosition(int pointerId)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.fingerId == pointerId)
                    return t.position;
            }
            Vector3 m = Input.mousePosition;
            return new Vector2(m.x, m.y);
        }

        // Each frame: lay out the canvases, then turn touch phases into pointer down, up and click.
        internal static void StandInProcess()
        {
            Canvas.StandInLayoutAll();
            EventSystem es = current;
            if (es == null)
            {
                s_Presses.Clear();
                return;
            }
            // Only touches make events: the mouse is never pressed or clicked here, unlike Unity's
            // standalone input module, which also handles mouse buttons.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.phase == TouchPhase.Began)
                    es.Press(t);
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                    es.Release(t);
                else
                    es.Move(t);
            }
        }

        private void Press(Touch t)
        {
            Camera cam;
            GameObject hit = StandInRaycast(t.position, out cam);
            PointerEventData data = new PointerEventData(this);
            data.pointerId = t.fingerId;
            data.position = t.position;
            data.pressPosition = t.position;
            data.delta = t.deltaPosition;
            data.button = PointerEventData.InputButton.Left;
            // Always 1 here; Unity counts up when the same object is pressed again within a short
            // time.
            data.clickCount = 1;
            data.clickTime = Time.time;
            data.eligibleForClick = true;
            data.pointerEnter = hit;
            data.rawPointerPress = hit;
            data.pressEventCamera = cam;
            data.enterEventCamera = cam;
            // The object that takes the press: the down handler, else the click handler, up the parents.
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(hit, h => h.OnPointerDown(data));
            if (pressed == null)
                pressed = GetEventHandler<IPointerClickHandler>(hit);
            data.StandInSetPress(pressed);
            s_Presses[t.fingerId] = data;
        }

        private void Move(Touch t)
        {
            PointerEventData data;
            if (!s_Presses.TryGetValue(t.fingerId, out data))
                return;
            data.position = t.position;
            data.delta = t.deltaPosition;
            // A pressed slider follows the pointer.
            if (data.pointerPress != null)
            {
                // A pressed Slider is set here straight from every touch that is neither beginning
                // nor ending, stationary ones included, rather than through the drag events Unity
                // sends to it.
                Slider s = data.pointerPress.GetComponent<Slider>();
                if (s != null && s.IsActive() && s.IsInteractable())
                    s.StandInSetFromPointer(data);
            }
        }

        private void Release(Touch t)
        {
            PointerEventData data;
            if (!s_Presses.TryGetValue(t.fingerId, out data))
                return;
            s_Presses.Remove(t.fingerId);
            data.position = t.position;
            data.delta = t.deltaPosition;
            Camera cam;
            GameObject hit = StandInRaycast(t.position, out cam);
            data.pointerEnter = hit;
            data.enterEventCamera = cam;
            GameObject pressed = data.pointerPress;
            if (pressed != null)
                Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            GameObject clickHandler = GetEventHandler<IPointerClickHandler>(hit);
            if (pressed != null && clickHandler != null && pressed == clickHandler && data.eligibleForClick)
                Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
        }

        private static bool Receives(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || (b.enabled && b.gameObject.activeInHierarchy);
        }

        // Calls the handlers of type T on go itself; false if there are none.
        internal static bool Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null)
                return false;
            bool any = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                T h = c as T;
                if (h == null || !Receives(c))
                    continue;
                any = true;
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    // Unity logs a handler's exception and goes on.
                    Debug.LogException(e);
                }
            }
            return any;
        }

        // The nearest object from go up the parents that has a handler of type T.
        internal static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            if (go == null)
                return null;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T && Receives(c))
                        return t.gameObject;
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(go);
            if (handler != null)
                Execute(handler, call);
            return handler;
        }

        // The topmost Graphic with a raycast target whose rect holds the screen point, and its canvas's camera.
        internal static GameObject StandInRaycast(Vector2 screenPoint, out Camera eventCamera)
        {
            eventCamera = null;
            Graphic best = null;
            Canvas bestCanvas = null;
            // Every live Graphic on an enabled canvas is tested, without needing a
            // GraphicRaycaster on the canvas or checking CanvasGroups; in Unity a canvas gets
            // pointer hits only through its GraphicRaycaster, which also honours blocksRaycasts.
            foreach (Graphic g in Graphic.StandInLive())
            {
                if (!g.raycastTarget || !g.IsActive())
                    continue;
                Canvas canvas = g.canvas;
                if (canvas == null || !canvas.enabled)
                    continue;
                RectTransform rt = g.rectTransform;
                if (rt == null)
                    continue;
                Camera cam = canvas.StandInEventCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, screenPoint, cam))
                    continue;
                if (best == null || IsAbove(g, canvas, best, bestCanvas))
                {
                    best = g;
                    bestCanvas = canvas;
                    eventCamera = cam;
                }
            }
            return best != null ? best.gameObject : null;
        }

        // Overlays above camera canvases; then camera depth, sorting layer and order; then later in the hierarchy on top.
        private static bool IsAbove(Graphic a, Canvas ca, Graphic b, Canvas cb)
        {
            Canvas ra = ca.rootCanvas, rb = cb.rootCanvas;
            Camera camA = ra.StandInEventCamera, camB = rb.StandInEventCamera;
            bool overA = camA == null, overB = camB == null;
            if (overA != overB)
                return overA;
            if (!overA && camA != camB && camA.depth != camB.depth)
                return camA.depth > camB.depth;
            if (!overA)
            {
                int la = SortingLayer.GetLayerValueFromID(ra.sortingLayerID), lb = SortingLayer.GetLayerValueFromID(rb.sortingLayerID);
                if (la != lb)
                    return la > lb;
            }
            if (ra.sortingOrder != rb.sortingOrder)
                return ra.sortingOrder > rb.sortingOrder;
            return CompareHierarchy(a.transform, b.transform) > 0;
        }

        // Depth-first drawing order: positive when a comes after b.
        private static int CompareHierarchy(Transform a, Transform b)
        {
            List<int> pa = SiblingPath(a), pb = SiblingPath(b);
            for (int i = 0; i < pa.Count && i < pb.Count; i++)
                if (pa[i] != pb[i])
                    return pa[i].CompareTo(pb[i]);
            return pa.Count.CompareTo(pb.Count);
        }

        private static List<int> SiblingPath(Transform t)
        {
            List<int> path = new List<int>();
            for (; t != null; t = t.parent)
                path.Insert(0, t.GetSiblingIndex());
            return path;
        }
    }
}

namespace StandIn
{
    // Clears the rendering side's static state (cameras, canvases, graphics, event systems, GL) on Host.Reset.
    internal static class RenderState
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StandInInit()
        {
            Host.Resetting += Reset;
        }

        internal static void Reset()
        {
            UnityEngine.Camera.StandInReset();
            UnityEngine.Canvas.StandInReset();
            UnityEngine.UI.Graphic.StandInReset();
            UnityEngine.EventSystems.EventSystem.StandInReset();
            UnityEngine.GL.StandInReset();
            UnityEngine.RenderTexture.active = null;
            UnityEngine.Gizmos.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
        }
    }
}
