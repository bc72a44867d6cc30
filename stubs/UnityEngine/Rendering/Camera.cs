// Stand-in for UnityEngine's Camera (not Unity): screen, viewport and world conversions for an orthographic (or perspective) camera; Camera.main by tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        // Every camera that exists, in creation order.
        private static readonly List<Camera> s_All = new List<Camera>();

        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private float m_Depth;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private RenderTexture m_TargetTexture;
        private float m_Aspect = -1f;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StandInInit()
        {
            StandIn.Host.WorldToScreen = StandInWorldToScreen;
        }

        private static Vector3 StandInWorldToScreen(Vector3 world)
        {
            Camera cam = main;
            if (cam == null)
                throw new InvalidOperationException("no main camera"); // `show` then leaves the screen position out
            return cam.WorldToScreenPoint(world);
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
        }

        private static bool Live(Camera c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                for (int i = 0; i < s_All.Count; i++)
                {
                    Camera c = s_All[i];
                    if (Live(c) && c.gameObject.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in s_All)
                    if (Live(c))
                        list.Add(c);
                return list.ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        // The normalized viewport rectangle on the screen (or target texture).
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        private float TargetWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        private float TargetHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get
            {
                return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight);
            }
        }
        public int pixelWidth { get { return (int)Math.Round(m_Rect.width * TargetWidth); } }
        public int pixelHeight { get { return (int)Math.Round(m_Rect.height * TargetHeight); } }

        // Width over height of the pixel rect unless set.
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                    return m_Aspect;
                float h = m_Rect.height * TargetHeight;
                return h > 0f ? m_Rect.width * TargetWidth / h : 1f;
            }
            set { m_Aspect = value; }
        }
        public void ResetAspect() { m_Aspect = -1f; }

        // Nothing is drawn.
        public void Render() { }

        // Half the view's height at distance z (constant when orthographic).
        private float HalfHeight(float z)
        {
            return m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * Math.PI / 360.0) * z;
        }

        private Vector3 Right { get { return transform.rotation * new Vector3(1f, 0f, 0f); } }
        private Vector3 Up { get { return transform.rotation * new Vector3(0f, 1f, 0f); } }
        private Vector3 Forward { get { return transform.rotation * new Vector3(0f, 0f, 1f); } }

        private static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        // Viewport: (0,0) lower left, (1,1) upper right; z is the distance along the camera's forward.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z);
            float hw = hh * aspect;
            float lx = (position.x - 0.5f) * 2f * hw;
            float ly = (position.y - 0.5f) * 2f * hh;
            return transform.position + Right * lx + Up * ly + Forward * position.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float lx = Dot(d, Right), ly = Dot(d, Up), lz = Dot(d, Forward);
            float hh = HalfHeight(lz);
            float hw = hh * aspect;
            if (hh == 0f || hw == 0f)
                return new Vector3(0.5f, 0.5f, lz);
            return new Vector3(lx / (2f * hw) + 0.5f, ly / (2f * hh) + 0.5f, lz);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        // A ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            if (m_Orthographic)
                return new Ray(near, Forward);
            Vector3 dir = near - transform.position;
            float len = (float)Math.Sqrt(Dot(dir, dir));
            return new Ray(near, len > 0f ? dir * (1f / len) : Forward);
        }

        // The world box the camera sees (for a perspective camera: at the distance of the z = 0 plane).
        internal Bounds StandInViewBounds()
        {
            float z = m_Orthographic ? 0f : Math.Abs(transform.position.z);
            Vector3 a = ViewportToWorldPoint(new Vector3(0f, 0f, z)), b = ViewportToWorldPoint(new Vector3(1f, 1f, z));
            Vector3 c = ViewportToWorldPoint(new Vector3(0f, 1f, z)), d = ViewportToWorldPoint(new Vector3(1f, 0f, z));
            return Renderer.StandInWorldBounds(null, new List<Vector3> { a, b, c, d });
        }
    }
}
