// Stand-in for UnityEngine's Canvas, RenderMode, RectTransform and RectTransformUtility (not Unity): a plain 2D UI layout without drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static readonly List<Canvas> s_All = new List<Canvas>();

        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private bool m_PixelPerfect;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; StandInLayout(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; StandInLayout(); } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; StandInLayout(); } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = SortingLayer.IsValid(value) ? value : 0; } }
        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayer.NameToID(value); }
        }
        /// <summary>
        /// overrideSorting is only stored: pointer sorting here always uses the root canvas's layer
        /// and order, while in Unity a nested canvas with overrideSorting set sorts by its own.
        /// </summary>
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        /// <summary>
        /// pixelPerfect is only stored, and nothing is drawn; in Unity it makes UI elements snap to
        /// screen pixels.
        /// </summary>
        public bool pixelPerfect { get { return m_PixelPerfect; } set { m_PixelPerfect = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value > 0f ? value : 1f; StandInLayout(); } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        public bool isRootCanvas
        {
            get
            {
                Transform p = transform.parent;
                return p == null || p.GetComponentInParent<Canvas>() == null;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                        root = c;
                }
                return root;
            }
        }

        // The camera that screen points go through for this canvas: none for an overlay.
        internal Camera StandInEventCamera
        {
            get
            {
                Canvas root = rootCanvas;
                if (root.m_RenderMode == RenderMode.ScreenSpaceOverlay)
                    return null;
                if (root.m_RenderMode == RenderMode.ScreenSpaceCamera)
                    return root.m_Camera;
                return root.m_Camera != null ? root.m_Camera : Camera.main;
            }
        }

        internal override void StandInAttached()
        {
            base.StandInAttached();
            s_All.Add(this);
            StandInLayout();
        }

        internal override void StandInDetached()
        {
            base.StandInDetached();
            s_All.Remove(this);
        }

        internal static void StandInReset()
        {
            s_All.Clear();
        }

        // Lays out every screen-space root canvas (each frame, before UI events).
        internal static void StandInLayoutAll()
        {
            for (int i = s_All.Count - 1; i >= 0; i--)
            {
                Canvas c = s_All[i];
                if (c == null)
                    s_All.RemoveAt(i);
                else if (c.enabled && c.gameObject.activeInHierarchy)
                    c.StandInLayout();
            }
        }

        // A screen-space root canvas covers the screen: an overlay in screen pixels, a camera canvas
        // at planeDistance in front of its camera, scaled so that one canvas unit is one screen pixel.
        internal void StandInLayout()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas)
                return;
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            float w, h;
            if (cam == null)
            {
                w = Screen.width;
                h = Screen.height;
                rt.StandInSetRootRect(new Vector2(w / m_ScaleFactor, h / m_ScaleFactor));
                rt.position = new Vector3(w * 0.5f, h * 0.5f, 0f);
                rt.rotation = Quaternion.identity;
                rt.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
                return;
            }
            w = cam.pixelWidth;
            h = cam.pixelHeight;
            rt.StandInSetRootRect(new Vector2(w / m_ScaleFactor, h / m_ScaleFactor));
            rt.position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, m_PlaneDistance));
            rt.rotation = cam.transform.rotation;
            Vector3 top = cam.ViewportToWorldPoint(new Vector3(0.5f, 1f, m_PlaneDistance));
            Vector3 bottom = cam.ViewportToWorldPoint(new Vector3(0.5f, 0f, m_PlaneDistance));
            float worldHeight = (float)Math.Sqrt((top.x - bottom.x) * (top.x - bottom.x) + (top.y - bottom.y) * (top.y - bottom.y) + (top.z - bottom.z) * (top.z - bottom.z));
            float s = h > 0f ? worldHeight / (h / m_ScaleFactor) : 1f;
            rt.localScale = new Vector3(s, s, s);
        }
    }

    // A Transform with a rectangle: size from sizeDelta (plus the parent's size between the anchors),
    // placed by the pivot; anchoredPosition is the pivot's offset from the anchors' reference point.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        private RectTransform ParentRect { get { return parent as RectTransform; } }

        private Vector2 ParentSize
        {
            get
            {
                RectTransform p = ParentRect;
                if (p == null)
                    return Vector2.zero;
                Rect r = p.rect;
                return new Vector2(r.width, r.height);
            }
        }

        // Where anchoredPosition (0,0) lies in the parent's local space.
        private Vector2 AnchorReference
        {
            get
            {
                RectTransform p = ParentRect;
                if (p == null)
                    return Vector2.zero;
                Rect r = p.rect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = m_SizeDelta.x + ps.x * (m_AnchorMax.x - m_AnchorMin.x);
                float h = m_SizeDelta.y + ps.y * (m_AnchorMax.y - m_AnchorMin.y);
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                Vector2 r = AnchorReference;
                return new Vector2(lp.x - r.x, lp.y - r.y);
            }
            set
            {
                Vector3 lp = localPosition;
                Vector2 r = AnchorReference;
                localPosition = new Vector3(r.x + value.x, r.y + value.y, lp.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set
            {
                Vector2 r = AnchorReference;
                localPosition = new Vector3(r.x + value.x, r.y + value.y, value.z);
            }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Change(ref m_SizeDelta, value, false); } }
        public Vector2 anchorMin { get { return m_AnchorMin; } set { Change(ref m_AnchorMin, value, true); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Change(ref m_AnchorMax, value, true); } }
        public Vector2 pivot { get { return m_Pivot; } set { Change(ref m_Pivot, value, true); } }

        // Unity keeps anchoredPosition when anchors or pivot change, and children keep theirs when this rect changes.
        private void Change(ref Vector2 field, Vector2 value, bool keepOwn)
        {
            if (field == value)
                return;
            Vector2 own = anchoredPosition;
            List<KeyValuePair<RectTransform, Vector2>> kids = new List<KeyValuePair<RectTransform, Vector2>>();
            CollectChildren(this, kids);
            field = value;
            if (keepOwn)
                anchoredPosition = own;
            foreach (KeyValuePair<RectTransform, Vector2> k in kids)
                k.Key.anchoredPosition = k.Value;
        }

        private static void CollectChildren(Transform t, List<KeyValuePair<RectTransform, Vector2>> into)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                RectTransform c = t.GetChild(i) as RectTransform;
                if (c == null)
                    continue;
                into.Add(new KeyValuePair<RectTransform, Vector2>(c, c.anchoredPosition));
                CollectChildren(c, into);
            }
        }

        // A root canvas's rect: the given size around a centered pivot.
        internal void StandInSetRootRect(Vector2 size)
        {
            if (m_AnchorMin != new Vector2(0.5f, 0.5f) || m_AnchorMax != new Vector2(0.5f, 0.5f))
            {
                m_AnchorMin = new Vector2(0.5f, 0.5f);
                m_AnchorMax = new Vector2(0.5f, 0.5f);
            }
            if (m_Pivot != new Vector2(0.5f, 0.5f))
                pivot = new Vector2(0.5f, 0.5f);
            sizeDelta = size;
        }

        // Lower-left corner relative to the lower-left anchor.
        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y); }
            set
            {
                Vector2 o = offsetMin;
                Vector2 d = new Vector2(value.x - o.x, value.y - o.y);
                Vector2 a = anchoredPosition;
                sizeDelta = new Vector2(m_SizeDelta.x - d.x, m_SizeDelta.y - d.y);
                anchoredPosition = new Vector2(a.x + d.x * (1f - m_Pivot.x), a.y + d.y * (1f - m_Pivot.y));
            }
        }

        // Upper-right corner relative to the upper-right anchor.
        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                Vector2 o = offsetMax;
                Vector2 d = new Vector2(value.x - o.x, value.y - o.y);
                Vector2 a = anchoredPosition;
                sizeDelta = new Vector2(m_SizeDelta.x + d.x, m_SizeDelta.y + d.y);
                anchoredPosition = new Vector2(a.x + d.x * m_Pivot.x, a.y + d.y * m_Pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            Vector2 sd = m_SizeDelta;
            if (axis == Axis.Horizontal)
                sd.x = size - ps.x * (m_AnchorMax.x - m_AnchorMin.x);
            else
                sd.y = size - ps.y * (m_AnchorMax.y - m_AnchorMin.y);
            sizeDelta = sd;
        }

        // Lower left, upper left, upper right, lower right.
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            // A null or short array throws an ArgumentException here, also when called through
            // GetWorldCorners; Unity logs this message as an error and returns without filling the
            // array.
            if (fourCornersArray == null || fourCornersArray.Length < 4)
                throw new ArgumentException("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        /// <summary>
        /// Empty here, because rect, anchoredPosition and the corners are worked out from the
        /// fields on every read, so nothing is ever pending; in Unity it forces the rect transforms
        /// to be recalculated.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }

    public sealed class RectTransformUtility
    {
        private static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        // From the camera through the screen point; without a camera (an overlay) straight along +z.
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
                return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), new Vector3(0f, 0f, 1f));
        }

        // Where the ray through the screen point meets the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 origin, dir;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
                origin = ray.origin;
                dir = ray.direction;
            }
            else
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, rect.position.z - 1000f);
                dir = new Vector3(0f, 0f, 1f);
            }
            Vector3 n = rect.rotation * new Vector3(0f, 0f, 1f);
            float denom = Dot(dir, n);
            if (Math.Abs(denom) < 1e-6f)
                return false;
            float t = Dot(rect.position - origin, n) / denom;
            if (t < 0f)
                return false;
            worldPoint = origin + dir * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
                return false;
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // A rect scaled to nothing covers no screen point.
            Vector3 s = rect.lossyScale;
            if (s.x == 0f || s.y == 0f)
                return false;
            Vector2 p;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p))
                return false;
            Rect r = rect.rect;
            return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }
    }
}
