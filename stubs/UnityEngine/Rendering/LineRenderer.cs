// Stand-in for UnityEngine's LineRenderer (not Unity): the line's points, widths and colors as state; bounds from the points.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }
    public enum LineAlignment { View = 0, TransformZ = 1 }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];
        [SerializeField] private bool m_UseWorldSpace = true;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_StartWidth = 1f;
        [SerializeField] private float m_EndWidth = 1f;
        [SerializeField] private float m_WidthMultiplier = 1f;
        [SerializeField] private AnimationCurve m_WidthCurve;
        [SerializeField] private Color m_StartColor = new Color(1f, 1f, 1f, 1f);
        [SerializeField] private Color m_EndColor = new Color(1f, 1f, 1f, 1f);
        [SerializeField] private Gradient m_ColorGradient;
        [SerializeField] private int m_NumCapVertices;
        [SerializeField] private int m_NumCornerVertices;
        [SerializeField] private LineTextureMode m_TextureMode = LineTextureMode.Stretch;
        [SerializeField] private LineAlignment m_Alignment = LineAlignment.View;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] p = new Vector3[value < 0 ? 0 : value];
                System.Array.Copy(m_Positions, p, System.Math.Min(p.Length, m_Positions.Length));
                m_Positions = p;
            }
        }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
                throw new System.IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds");
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
                throw new System.IndexOutOfRangeException("LineRenderer.GetPosition index out of bounds");
            return m_Positions[index];
        }

        // Unity takes as many points as positionCount from the array.
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null)
                return;
            System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
        }
        public int GetPositions(Vector3[] positions)
        {
            int n = System.Math.Min(positions.Length, m_Positions.Length);
            System.Array.Copy(m_Positions, positions, n);
            return n;
        }

        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }

        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
        public float widthMultiplier { get { return m_WidthMultiplier; } set { m_WidthMultiplier = value; } }
        /// <summary>
        /// In this stub, widthCurve is a separate field that starts as null, and startWidth and
        /// endWidth never touch it. In Unity, the start and end widths are read from and written to
        /// the width curve.
        /// </summary>
        public AnimationCurve widthCurve { get { return m_WidthCurve; } set { m_WidthCurve = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }
        /// <summary>
        /// In this stub, colorGradient starts as null, and startColor and endColor are kept apart
        /// from it. In Unity, the start and end colors are the two ends of the color gradient.
        /// </summary>
        public Gradient colorGradient { get { return m_ColorGradient; } set { m_ColorGradient = value; } }
        public int numCapVertices { get { return m_NumCapVertices; } set { m_NumCapVertices = value; } }
        public int numCornerVertices { get { return m_NumCornerVertices; } set { m_NumCornerVertices = value; } }
        public LineTextureMode textureMode { get { return m_TextureMode; } set { m_TextureMode = value; } }
        public LineAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        internal override bool StandInHasContent() { return m_Positions.Length > 1; }

        // The box around the points (in world space, or through the transform).
        internal override Bounds StandInBounds()
        {
            if (m_Positions.Length == 0)
                return new Bounds(transform.position, Vector3.zero);
            return StandInWorldBounds(m_UseWorldSpace ? null : transform, new List<Vector3>(m_Positions));
        }
    }
}
