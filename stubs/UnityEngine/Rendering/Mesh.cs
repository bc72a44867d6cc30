// Stand-in for UnityEngine's Mesh, MeshFilter and MeshRenderer (not Unity): mesh data as state, bounds from the vertices.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private Vector2[] m_UV2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private Bounds m_Bounds;

        public Mesh() { name = ""; }

        internal Mesh StandInCopy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.m_Vertices = (Vector3[])m_Vertices.Clone();
            m.m_Triangles = (int[])m_Triangles.Clone();
            m.m_Normals = (Vector3[])m_Normals.Clone();
            m.m_UV = (Vector2[])m_UV.Clone();
            m.m_UV2 = (Vector2[])m_UV2.Clone();
            m.m_Colors = (Color[])m_Colors.Clone();
            m.m_Bounds = m_Bounds;
            return m;
        }

        internal override Object StandInClone()
        {
            return StandInCopy();
        }

        // Setting vertices recalculates the bounds, as Unity does.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
        }
        public int vertexCount { get { return m_Vertices.Length; } }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            // This stub neither checks the indices against vertexCount nor recalculates bounds.
            // Unity rejects triangles that name missing vertices and recalculates the bounds when
            // triangles are assigned.
            set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
        }
        /// <summary>
        /// Arrays of any length are accepted here. Unity rejects normals, uv and colors arrays
        /// whose length differs from the vertex count.
        /// </summary>
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            Vector2[] a = uvs != null ? uvs.ToArray() : new Vector2[0];
            // Channels other than 0 and 1 are silently dropped here, while Unity also stores the
            // further UV channels.
            if (channel == 0) m_UV = a;
            else if (channel == 1) m_UV2 = a;
        }

        public void Clear() { Clear(true); }

        /// <summary>
        /// keepVertexLayout is ignored in this stub; every array is emptied either way.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_UV2 = new Vector2[0];
            m_Colors = new Color[0];
            m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            m_Bounds = Renderer.StandInWorldBounds(null, m_Vertices);
        }

        // Each vertex gets the normalized sum of its triangles' face normals.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                Vector3 a = m_Vertices[m_Triangles[t]], b = m_Vertices[m_Triangles[t + 1]], c = m_Vertices[m_Triangles[t + 2]];
                Vector3 u = b - a, v = c - a;
                Vector3 f = new Vector3(u.y * v.z - u.z * v.y, u.z * v.x - u.x * v.z, u.x * v.y - u.y * v.x);
                for (int k = 0; k < 3; k++)
                    n[m_Triangles[t + k]] = n[m_Triangles[t + k]] + f;
            }
            for (int i = 0; i < n.Length; i++)
            {
                float len = (float)System.Math.Sqrt(n[i].x * n[i].x + n[i].y * n[i].y + n[i].z * n[i].z);
                n[i] = len > 0f ? n[i] * (1f / len) : Vector3.zero;
            }
            m_Normals = n;
        }

        public void MarkDynamic() { }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [System.NonSerialized] private bool m_Owned;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }

        // Reading .mesh gives this filter its own copy (a new empty mesh when there is none).
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_Owned = true;
                }
                else if (!m_Owned)
                {
                    Mesh copy = m_Mesh.StandInCopy();
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
        // The sibling MeshFilter's mesh bounds through the transform.
        internal override Bounds StandInBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            if (f == null || f.sharedMesh == null)
                return new Bounds(transform.position, Vector3.zero);
            Bounds b = f.sharedMesh.bounds;
            Vector3 mn = b.min, mx = b.max;
            List<Vector3> c = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                c.Add(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z));
            return StandInWorldBounds(transform, c);
        }
    }
}
