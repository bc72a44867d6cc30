// Stand-in for UnityEngine's TextMesh, Font, TextAnchor, FontStyle, GUIStyle and GUIStyleState (not Unity): text state without drawing.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private float m_CharacterSize = 1f;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private TextAnchor m_Anchor = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        public bool richText { get { return m_RichText; } set { m_RichText = value; } }

        internal override string StandInDescribe()
        {
            return "text \"" + m_Text + "\"";
        }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        private GUIStyleState m_Normal = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyleState normal { get { return m_Normal; } set { m_Normal = value; } }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public Font font { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
    }
}
