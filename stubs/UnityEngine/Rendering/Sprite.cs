// Stand-in for UnityEngine's Sprite (not Unity): a rectangle of a texture with a pivot and pixels-per-unit; geometry from the rect (Tight: the opaque part).
using System;

namespace UnityEngine
{
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public enum SpritePackingMode { Tight = 0, Rectangle = 1 }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;            // in pixels from the rect's lower left corner
        private float m_PixelsPerUnit;
        private Vector4 m_Border;
        private SpriteMeshType m_MeshType;
        private Rect? m_Shape;              // the part the mesh covers, in pixels within the rect (lazy)

        private Sprite() { name = ""; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, new Vector4(0f, 0f, 0f, 0f), false);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, new Vector4(0f, 0f, 0f, 0f), false);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, new Vector4(0f, 0f, 0f, 0f), false);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, new Vector4(0f, 0f, 0f, 0f), false);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, border, false);
        }

        // pivot is normalized (0..1 across the rect), as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");
            if (rect.x < 0 || rect.y < 0 || rect.width < 0 || rect.height < 0
                || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
                throw new ArgumentException("Could not create sprite: the rect lies outside the texture");
            if (pixelsPerUnit <= 0)
                throw new ArgumentException("pixelsPerUnit must be greater than zero");
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.m_PixelsPerUnit = pixelsPerUnit;
            s.m_MeshType = meshType;
            s.m_Border = border;
            // extrude and generateFallbackPhysicsShape are not used here; in Unity extrude widens
            // the sprite mesh by that many pixels and the flag builds a physics shape.
            return s;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 textureRectOffset { get { return Vector2.zero; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public Vector4 border { get { return m_Border; } }
        /// <summary>
        /// Always false here, since no sprite is packed into an atlas; in Unity a sprite placed in
        /// an atlas reports true.
        /// </summary>
        public bool packed { get { return false; } }
        public SpritePackingMode packingMode { get { return m_MeshType == SpriteMeshType.Tight ? SpritePackingMode.Tight : SpritePackingMode.Rectangle; } }

        // The covered part in pixels within the rect: all of it for FullRect; for Tight the box around
        // the pixels that are not fully transparent (all of it when the texture can't be read or is empty).
        internal Rect StandInShape()
        {
            if (m_Shape.HasValue)
                return m_Shape.Value;
            Rect full = new Rect(0f, 0f, m_Rect.width, m_Rect.height);
            Rect shape = full;
            // A Tight sprite here covers only the box around its opaque pixels, so it keeps four
            // vertices and two triangles; Unity builds a mesh that follows the outline, usually
            // with more vertices.
            if (m_MeshType == SpriteMeshType.Tight && m_Texture != null && m_Texture.StandInPixels != null)
            {
                Color32[] px = m_Texture.StandInPixels;
                int tw = m_Texture.width;
                int x0 = (int)m_Rect.x, y0 = (int)m_Rect.y, w = (int)m_Rect.width, h = (int)m_Rect.height;
                int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int i = (y0 + y) * tw + x0 + x;
                        if (i < px.Length && px[i].a != 0)
                        {
                            if (x < minX) minX = x;
                            if (x > maxX) maxX = x;
                            if (y < minY) minY = y;
                            if (y > maxY) maxY = y;
                        }
                    }
                if (maxX >= 0)
                    shape = new Rect(minX, minY, maxX - minX + 1, maxY - minY + 1);
            }
            m_Shape = shape;
            return shape;
        }

        // Corners of the covered part in local units (pivot at 0,0): lower left, upper left, upper right, lower right.
        internal Vector2[] StandInCorners()
        {
            Rect s = StandInShape();
            float ppu = m_PixelsPerUnit;
            float x0 = (s.x - m_Pivot.x) / ppu, y0 = (s.y - m_Pivot.y) / ppu;
            float x1 = (s.x + s.width - m_Pivot.x) / ppu, y1 = (s.y + s.height - m_Pivot.y) / ppu;
            return new[] { new Vector2(x0, y0), new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0) };
        }

        // Local bounds of the mesh (z size 0).
        public Bounds bounds
        {
            get
            {
                Vector2[] c = StandInCorners();
                return new Bounds(new Vector3((c[0].x + c[2].x) * 0.5f, (c[0].y + c[2].y) * 0.5f, 0f),
                    new Vector3(c[2].x - c[0].x, c[2].y - c[0].y, 0f));
            }
        }

        public Vector2[] vertices { get { return StandInCorners(); } }

        // Two triangles over the four vertices.
        public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }

        // Texture coordinates of the vertices.
        public Vector2[] uv
        {
            get
            {
                Rect s = StandInShape();
                float tw = m_Texture != null && m_Texture.width > 0 ? m_Texture.width : 1f;
                float th = m_Texture != null && m_Texture.height > 0 ? m_Texture.height : 1f;
                float u0 = (m_Rect.x + s.x) / tw, v0 = (m_Rect.y + s.y) / th;
                float u1 = (m_Rect.x + s.x + s.width) / tw, v1 = (m_Rect.y + s.y + s.height) / th;
                return new[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
            }
        }
    }
}
