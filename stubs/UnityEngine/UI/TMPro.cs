// Stand-in for TextMesh Pro (TMPro): text components that keep their values and estimate their size from the text,
// and TMP_InputField with its events (focus, edit, submit) fired as TextMesh Pro fires them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0; topRight = color1; bottomLeft = color2; bottomRight = color3;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static Material s_DefaultFontMaterial;

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white, Color.white, Color.white, Color.white);
        [SerializeField] protected Material m_fontMaterial;

        /// <summary>
        /// Setting the text only stores it, unlike TextMesh Pro, which also marks the layout and
        /// vertices dirty so that the mesh and sizes are rebuilt.
        /// </summary>
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public VertexGradient colorGradient { get => m_fontColorGradient; set => m_fontColorGradient = value; }

        // The font's material (TextMesh Pro's distance field shader when none is set); a TMP text's material is its font material.
        public virtual Material fontMaterial
        {
            get => m_fontMaterial != null ? m_fontMaterial : s_DefaultFontMaterial ??= new Material(Shader.Find("TextMeshPro/Distance Field"));
            set => m_fontMaterial = value;
        }
        public override Material material { get => fontMaterial; set => fontMaterial = value; }

        // No font here: a glyph is taken as half the font size wide and a line as 1.2 font sizes high; lines wrap at the rect's width.
        public float preferredWidth
        {
            get
            {
                var widest = 0;
                foreach (var line in m_text.Split('\n')) widest = Math.Max(widest, line.Length);
                return widest * m_fontSize * 0.5f;
            }
        }
        public float preferredHeight
        {
            get
            {
                var width = rectTransform != null ? rectTransform.rect.width : 0f;
                var lines = 0;
                foreach (var line in m_text.Split('\n'))
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * m_fontSize * 0.5f / width)) : 1;
                return lines * m_fontSize * 1.2f;
            }
        }
        /// <summary>
        /// TextMesh Pro measures the bounds of the generated text. Here the rendered size is just
        /// the preferred estimate, and it is zero for empty text.
        /// </summary>
        public float renderedWidth => m_text.Length == 0 ? 0f : preferredWidth;
        public float renderedHeight => m_text.Length == 0 ? 0f : preferredHeight;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_SubMeshUI : MaskableGraphic
    {
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
    }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = "";
        [SerializeField] protected bool m_ReadOnly;
        [SerializeField] protected bool m_RichText = true;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        private bool m_AllowInput;
        /// <summary>
        /// Nothing in this stub sets it to true, so wasCanceled stays false. In TextMesh Pro,
        /// cancelling an edit with Escape sets it.
        /// </summary>
        private bool m_WasCanceled;

        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool richText { get => m_RichText; set => m_RichText = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public bool isFocused => m_AllowInput;
        public bool wasCanceled => m_WasCanceled;

        // Setting the text fires onValueChanged when it changes and shows it in the text component.
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>
        /// Only a null input and '\0' characters are handled here. TextMesh Pro's field also cuts
        /// the text to its character limit and validates it by content type; this stub has neither
        /// setting.
        /// </summary>
        protected virtual void SetText(string value, bool sendCallback)
        {
            value = (value ?? "").Replace("\0", "");
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        // Focuses the field (selecting it in the EventSystem) at once; TextMesh Pro does it on its next update.
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            if (m_AllowInput) return;
            m_AllowInput = true;
            m_WasCanceled = false;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
            if (clearSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                EventSystem.current.SetSelectedGameObject(null);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
            eventData?.Use();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
