// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider, InputField and Dropdown (not Unity): their state and events; taps arrive from the EventSystem, typed keys edit the selected InputField.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        /// <summary>
        /// Only the flag counts here; Unity also gives false when a parent CanvasGroup does not
        /// allow interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null)
                es.SetSelectedGameObject(gameObject);
        }

        // A press selects it, as in Unity.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // The targetGraphic is not tinted for the pressed state as Unity's colour transition
            // does.
            if (IsActive() && IsInteractable())
                Select();
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] private Graphic m_Graphic;

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Graphic graphic { get { return m_Graphic; } set { m_Graphic = value; } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                // The graphic is left as it is, unlike Unity, which fades it in when on and out
                // when off.
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }

        public virtual float value { get { return m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return m_MaxValue == m_MinValue ? 0f : (value - m_MinValue) / (m_MaxValue - m_MinValue); }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * (value < 0f ? 0f : (value > 1f ? 1f : value)); }
        }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool sendCallback)
        {
            float lo = Math.Min(m_MinValue, m_MaxValue), hi = Math.Max(m_MinValue, m_MaxValue);
            float v = input < lo ? lo : (input > hi ? hi : input);
            if (m_WholeNumbers)
                v = (float)Math.Round(v);
            if (m_Value == v)
                return;
            m_Value = v;
            if (sendCallback)
                m_OnValueChanged.Invoke(v);
        }

        // A press or a drag puts the value where the pointer is along the slider's rect.
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (IsActive() && IsInteractable())
                StandInSetFromPointer(eventData);
        }

        internal void StandInSetFromPointer(PointerEventData eventData)
        {
            RectTransform rt = transform as RectTransform;
            Vector2 local;
            if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out local))
                return;
            Rect r = rt.rect;
            bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
            float t = horizontal ? (r.width > 0f ? (local.x - r.x) / r.width : 0f) : (r.height > 0f ? (local.y - r.y) / r.height : 0f);
            if (m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom)
                t = 1f - t;
            normalizedValue = t;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private bool m_ReadOnly;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value < 0 ? 0 : value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        /// <summary>
        /// Always false, unlike Unity, where it is true while the field is being edited.
        /// </summary>
        public bool isFocused { get { return false; } }

        // Cut to characterLimit; the shown Text follows; onValueChanged fires on a change.
        public string text
        {
            get { return m_Text; }
            set
            {
                // contentType filters nothing here, unlike Unity, which drops characters the
                // content type does not allow.
                string v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                    v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text)
                    return;
                m_Text = v;
                if (m_TextComponent != null)
                    m_TextComponent.text = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Both do nothing here, while Unity starts and ends editing.
        /// </summary>
        public void ActivateInputField() { }
        public void DeactivateInputField() { }

        // Selecting the field selects all its text, so the first key typed replaces it.
        private bool m_StandInAllSelected;

        public override void Select()
        {
            base.Select();
            m_StandInAllSelected = true;
        }

        // Keys typed while the field is selected edit its text: letters, digits and Space add a character,
        // Backspace takes the last one away, Return ends the edit (onEndEdit) and deselects it.
        void Update()
        {
            EventSystem es = EventSystem.current;
            if (m_ReadOnly || !IsInteractable() || es == null || es.currentSelectedGameObject != gameObject)
                return;
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (!Input.GetKeyDown(key))
                    continue;
                string kept = m_StandInAllSelected ? "" : m_Text;
                if (key == KeyCode.Return)
                {
                    es.SetSelectedGameObject(null);
                    m_OnEndEdit.Invoke(m_Text);
                    return;
                }
                // A key adds the character whose code is its KeyCode value, so letters come out
                // lowercase (KeyCode.A is 97, 'a') whatever Shift does, and punctuation is
                // skipped; Unity inserts the characters actually typed.
                if (key == KeyCode.Backspace)
                    text = kept.Length > 0 ? kept.Substring(0, kept.Length - 1) : kept;
                else if (key == KeyCode.Space || key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 || key >= KeyCode.A && key <= KeyCode.Z)
                    text = kept + (char)key;
                else
                    continue;
                m_StandInAllSelected = false;
            }
        }

        internal override string StandInDescribe()
        {
            return "input \"" + m_Text + "\"";
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }

        // Kept within the options; onValueChanged fires on a change.
        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input) { Set(input, false); }

        private void Set(int input, bool sendCallback)
        {
            int v = m_Options.Count == 0 ? 0 : Math.Max(0, Math.Min(input, m_Options.Count - 1));
            if (v == m_Value)
                return;
            m_Value = v;
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(v);
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (Sprite s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // The caption shows the chosen option.
        public void RefreshShownValue()
        {
            OptionData d = m_Options.Count > 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            if (m_CaptionText != null)
                m_CaptionText.text = d != null && d.text != null ? d.text : "";
            if (m_CaptionImage != null)
                m_CaptionImage.sprite = d != null ? d.image : null;
        }

        // The list that a tap opens is not modelled; the choice is made through value.
        public virtual void OnPointerClick(PointerEventData eventData) { }
        /// <summary>
        /// Both do nothing, unlike Unity, which opens and closes the option list.
        /// </summary>
        public void Show() { }
        public void Hide() { }
    }
}
