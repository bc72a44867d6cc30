// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, Text and RawImage (not Unity): UI visuals as state; Graphics with a raycast target take taps.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        // Every Graphic that exists, for the EventSystem's raycast.
        private static readonly List<Graphic> s_All = new List<Graphic>();

        [SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>
        /// The getter gives null when no material is set, unlike Unity, which gives the default UI
        /// material.
        /// </summary>
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        /// <summary>
        /// Always null here; Unity's Graphic gives a plain white texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The nearest Canvas up the parents.
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        // Nothing is drawn, so marking dirty has nothing to rebuild.
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        // Fades finish at once: there are no frames to show the steps.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // The color property itself changes at once, unlike Unity, whose fade tints the
            // CanvasRenderer over the duration and leaves color as set.
            m_Color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, m_Color.a);
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            m_Color = new Color(m_Color.r, m_Color.g, m_Color.b, alpha);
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

        internal static void StandInReset() { s_All.Clear(); }

        internal static List<Graphic> StandInLive()
        {
            s_All.RemoveAll(g => g == null);
            return new List<Graphic>(s_All);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }

        /// <summary>
        /// With no sprite this gives null, where Unity gives the white texture.
        /// </summary>
        public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }

        // Canvas units per sprite pixel come from the sprite's and the canvas's pixels per unit.
        public float pixelsPerUnit
        {
            get
            {
                Sprite s = overrideSprite;
                Canvas c = canvas;
                float reference = c != null ? c.referencePixelsPerUnit : 100f;
                return s != null ? s.pixelsPerUnit / reference : 1f;
            }
        }

        // Sizes the rect to the sprite's pixel size.
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null)
                return;
            float ppu = pixelsPerUnit;
            Vector2 size = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = size;
        }

        internal override string StandInDescribe()
        {
            Sprite s = overrideSprite;
            return "image " + (s != null ? s.name : "(none)");
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private float m_LineSpacing = 1f;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }

        internal override string StandInDescribe()
        {
            return "text \"" + m_Text + "\"";
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture; } }

        // Sizes the rect to the shown part of the texture in pixels.
        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Texture == null || rt == null)
                return;
            rt.anchorMax = rt.anchorMin;
            // The size is not rounded, unlike Unity, which rounds each side to whole pixels.
            rt.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }

        internal override string StandInDescribe()
        {
            return "raw image " + (m_Texture != null ? m_Texture.name : "(none)");
        }
    }
}
