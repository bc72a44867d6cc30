// Stand-in for UnityEngine's SpriteRenderer and SpriteMask (not Unity): sprite, color, flips and bounds from the sprite and the transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteTileMode { Continuous = 0, Adaptive = 1 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
    public enum SpriteSortPoint { Center = 0, Pivot = 1 }

    public sealed class SpriteRenderer : Renderer
    {
        private static Material s_Default;

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;
        [SerializeField] private SpriteDrawMode m_DrawMode = SpriteDrawMode.Simple;
        [SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);
        [SerializeField] private SpriteTileMode m_TileMode = SpriteTileMode.Continuous;
        [SerializeField] private SpriteMaskInteraction m_MaskInteraction = SpriteMaskInteraction.None;
        [SerializeField] private SpriteSortPoint m_SortPoint = SpriteSortPoint.Center;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                // Unity takes the sprite's size over while in Simple mode.
                if (value != null && m_DrawMode == SpriteDrawMode.Simple)
                    m_Size = new Vector2(value.rect.width / value.pixelsPerUnit, value.rect.height / value.pixelsPerUnit);
            }
        }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }
        public SpriteDrawMode drawMode { get { return m_DrawMode; } set { m_DrawMode = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        public SpriteTileMode tileMode { get { return m_TileMode; } set { m_TileMode = value; } }
        public SpriteMaskInteraction maskInteraction { get { return m_MaskInteraction; } set { m_MaskInteraction = value; } }
        public SpriteSortPoint spriteSortPoint { get { return m_SortPoint; } set { m_SortPoint = value; } }

        // Sprites start with the shared Sprites-Default material.
        internal override Material StandInDefaultMaterial()
        {
            if (s_Default == null)
            {
                s_Default = new Material(Shader.Find("Sprites/Default"));
                s_Default.name = "Sprites-Default";
            }
            return s_Default;
        }

        internal override bool StandInHasContent() { return m_Sprite != null; }

        internal override Bounds StandInBounds()
        {
            if (m_Sprite == null)
                return new Bounds(transform.position, Vector3.zero);
            float x0, y0, x1, y1;
            if (m_DrawMode == SpriteDrawMode.Simple)
            {
                Vector2[] c = m_Sprite.StandInCorners();
                x0 = c[0].x; y0 = c[0].y; x1 = c[2].x; y1 = c[2].y;
            }
            else
            {
                // Sliced and tiled sprites cover `size`, placed by the sprite's pivot.
                Rect r = m_Sprite.rect;
                float px = r.width > 0 ? m_Sprite.pivot.x / r.width : 0.5f;
                float py = r.height > 0 ? m_Sprite.pivot.y / r.height : 0.5f;
                x0 = -px * m_Size.x; y0 = -py * m_Size.y; x1 = x0 + m_Size.x; y1 = y0 + m_Size.y;
            }
            // Flips mirror the sprite about its pivot.
            if (m_FlipX) { float t = x0; x0 = -x1; x1 = -t; }
            if (m_FlipY) { float t = y0; y0 = -y1; y1 = -t; }
            return StandInWorldBounds(transform, new List<Vector3>
            {
                new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f)
            });
        }

        // For `show`: sprite name, sorting layer and order, color unless white.
        internal override string StandInDescribe()
        {
            string s = "sprite " + (m_Sprite != null ? m_Sprite.name : "(none)") + " [" + sortingLayerName + " " + sortingOrder + "]";
            if (m_Color.r != 1f || m_Color.g != 1f || m_Color.b != 1f || m_Color.a != 1f)
                s += " color " + StandInColorText(m_Color);
            if (!enabled)
                s += " (renderer off)";
            return s;
        }
    }

    // Masks sprites that ask for it; here it keeps its state.
    public class SpriteMask : Renderer
    {
        public enum Type { Sprite = 0 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Sprite;
        [SerializeField] private float m_AlphaCutoff = 0.2f;
        [SerializeField] private bool m_IsCustomRangeActive;
        [SerializeField] private int m_FrontSortingOrder;
        [SerializeField] private int m_BackSortingOrder;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float alphaCutoff { get { return m_AlphaCutoff; } set { m_AlphaCutoff = value; } }
        public bool isCustomRangeActive { get { return m_IsCustomRangeActive; } set { m_IsCustomRangeActive = value; } }
        public int frontSortingOrder { get { return m_FrontSortingOrder; } set { m_FrontSortingOrder = value; } }
        public int backSortingOrder { get { return m_BackSortingOrder; } set { m_BackSortingOrder = value; } }

        internal override bool StandInHasContent() { return m_Sprite != null; }

        internal override Bounds StandInBounds()
        {
            if (m_Sprite == null)
                return new Bounds(transform.position, Vector3.zero);
            Vector2[] c = m_Sprite.StandInCorners();
            return StandInWorldBounds(transform, new List<Vector3> { c[0], c[1], c[2], c[3] });
        }
    }
}
