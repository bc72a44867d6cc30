// Stand-in for UnityEngine's Renderer (not Unity): rendering state without drawing (sorting, materials, bounds, visibility).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum MotionVectorGenerationMode { Camera = 0, Object = 1, ForceNoMotion = 2 }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Material[] m_Materials;
        [SerializeField] private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        [SerializeField] private bool m_ReceiveShadows = true;
        [SerializeField] private LightProbeUsage m_LightProbeUsage = LightProbeUsage.BlendProbes;
        [SerializeField] private ReflectionProbeUsage m_ReflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        [SerializeField] private MotionVectorGenerationMode m_MotionVectors = MotionVectorGenerationMode.Object;
        [SerializeField] private Transform m_ProbeAnchor;
        [SerializeField] private GameObject m_LightProbeVolumeOverride;
        [SerializeField] private int m_LightmapIndex = -1;
        [SerializeField] private Vector4 m_LightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        [SerializeField] private int m_RealtimeLightmapIndex = -1;
        [SerializeField] private Vector4 m_RealtimeLightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        // Materials this renderer made itself (by reading .material); those are not copied again.
        [System.NonSerialized] private Material[] m_Owned;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = SortingLayer.IsValid(value) ? value : 0; } }
        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayer.NameToID(value); }
        }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : StandInDefaultMaterial(); }
            set { SetMaterial(value, false); }
        }

        public Material[] sharedMaterials
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0)
                {
                    Material d = StandInDefaultMaterial();
                    return d != null ? new[] { d } : new Material[0];
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : null;
                m_Owned = null;
            }
        }

        // Reading .material gives this renderer its own copy of the shared one, as in Unity.
        public Material material
        {
            get
            {
                Material shared = m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : StandInDefaultMaterial();
                if (shared == null)
                {
                    shared = new Material(Shader.Find("Standard"));
                    shared.name = "Default-Material";
                }
                if (IsOwned(0, shared))
                    return shared;
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                SetMaterial(copy, true);
                return copy;
            }
            set { SetMaterial(value, true); }
        }

        public Material[] materials
        {
            get
            {
                Material[] shared = sharedMaterials;
                for (int i = 0; i < shared.Length; i++)
                {
                    if (shared[i] != null && !IsOwned(i, shared[i]))
                    {
                        Material copy = new Material(shared[i]);
                        copy.name = shared[i].name + " (Instance)";
                        shared[i] = copy;
                    }
                }
                m_Materials = shared;
                m_Owned = (Material[])shared.Clone();
                return (Material[])shared.Clone();
            }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : null;
                m_Owned = m_Materials != null ? (Material[])m_Materials.Clone() : null;
            }
        }

        private bool IsOwned(int index, Material m)
        {
            return m_Owned != null && index < m_Owned.Length && ReferenceEquals(m_Owned[index], m);
        }

        private void SetMaterial(Material value, bool owned)
        {
            if (m_Materials == null || m_Materials.Length == 0)
                m_Materials = new Material[1];
            m_Materials[0] = value;
            if (m_Owned == null || m_Owned.Length != m_Materials.Length)
                m_Owned = new Material[m_Materials.Length];
            m_Owned[0] = owned ? value : null;
        }

        // The material a renderer of this kind starts with (none here; SpriteRenderer overrides).
        internal virtual Material StandInDefaultMaterial() { return null; }

        public Bounds bounds { get { return StandInBounds(); } }

        // World-space bounds; each kind of renderer says how they come about.
        internal virtual Bounds StandInBounds() { return new Bounds(transform.position, Vector3.zero); }

        // Whether the renderer shows anything at all (a sprite renderer needs a sprite).
        internal virtual bool StandInHasContent() { return true; }

        // True while enabled, active and its bounds overlap the main camera's view.
        public bool isVisible
        {
            get
            {
                if (!m_Enabled || !gameObject.activeInHierarchy || !StandInHasContent())
                    return false;
                Camera cam = Camera.main;
                if (cam == null || (cam.cullingMask & (1 << gameObject.layer)) == 0)
                    return false;
                Bounds view = cam.StandInViewBounds();
                Bounds b = bounds;
                // Only Camera.main is checked here, and only on x and y, so depth is ignored. In
                // Unity, a renderer counts as visible when any camera, the scene view included,
                // needs to render it.
                return b.min.x <= view.max.x && b.max.x >= view.min.x && b.min.y <= view.max.y && b.max.y >= view.min.y;
            }
        }

        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
        public LightProbeUsage lightProbeUsage { get { return m_LightProbeUsage; } set { m_LightProbeUsage = value; } }
        public ReflectionProbeUsage reflectionProbeUsage { get { return m_ReflectionProbeUsage; } set { m_ReflectionProbeUsage = value; } }
        public MotionVectorGenerationMode motionVectorGenerationMode { get { return m_MotionVectors; } set { m_MotionVectors = value; } }
        public Transform probeAnchor { get { return m_ProbeAnchor; } set { m_ProbeAnchor = value; } }
        public GameObject lightProbeProxyVolumeOverride { get { return m_LightProbeVolumeOverride; } set { m_LightProbeVolumeOverride = value; } }
        public int lightmapIndex { get { return m_LightmapIndex; } set { m_LightmapIndex = value; } }
        public Vector4 lightmapScaleOffset { get { return m_LightmapScaleOffset; } set { m_LightmapScaleOffset = value; } }
        public int realtimeLightmapIndex { get { return m_RealtimeLightmapIndex; } set { m_RealtimeLightmapIndex = value; } }
        public Vector4 realtimeLightmapScaleOffset { get { return m_RealtimeLightmapScaleOffset; } set { m_RealtimeLightmapScaleOffset = value; } }

        // AABB of local points taken through the transform.
        internal static Bounds StandInWorldBounds(Transform t, IList<Vector3> localPoints)
        {
            if (localPoints.Count == 0)
                return new Bounds(t.position, Vector3.zero);
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity, minZ = float.PositiveInfinity;
            float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity, maxZ = float.NegativeInfinity;
            for (int i = 0; i < localPoints.Count; i++)
            {
                Vector3 p = t != null ? t.TransformPoint(localPoints[i]) : localPoints[i];
                if (p.x < minX) minX = p.x; if (p.x > maxX) maxX = p.x;
                if (p.y < minY) minY = p.y; if (p.y > maxY) maxY = p.y;
                if (p.z < minZ) minZ = p.z; if (p.z > maxZ) maxZ = p.z;
            }
            return StandInMinMax(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
        }

        internal static Bounds StandInMinMax(Vector3 min, Vector3 max)
        {
            return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, (min.z + max.z) * 0.5f),
                new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
        }

        // "(r, g, b, a)" with two decimals, for `show`.
        internal static string StandInColorText(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);
        }
    }
}
