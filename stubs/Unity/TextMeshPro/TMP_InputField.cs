// Stand-in for TextMeshPro's input field (com.unity.textmeshpro, namespace TMPro): TMP_InputField and TMP_InputValidator.
// The field holds its text, caret and selection and raises its events: onValueChanged when the text changes, onSelect and
// activation when selected, onEndEdit and onDeselect when deselected, onSubmit when submitted. Typing is done by the host
// setting text; no keyboard or caret is drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Custom validator of the characters typed into an input field.</summary>
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    /// <summary>
    /// Keeps the text, caret and selection and raises the field's events at once and in the same
    /// call. No characters are checked against the content type, and focus is taken in the calling
    /// frame.
    /// </summary>
    public class TMP_InputField : Selectable, IUpdateSelectedHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom,
        }

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class TextSelectionEvent : UnityEvent<string, int, int> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_OnFocusSelectAll = true;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private TextSelectionEvent m_OnTextSelection = new TextSelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private bool m_AllowInput;
        private int m_StringPosition;
        private int m_StringSelectPosition;

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                UpdateLabel();
            }
        }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
                    text = m_Text.Substring(0, m_CharacterLimit);
            }
        }

        public bool onFocusSelectAll
        {
            get => m_OnFocusSelectAll;
            set => m_OnFocusSelectAll = value;
        }

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public TextSelectionEvent onTextSelection { get => m_OnTextSelection; set => m_OnTextSelection = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public virtual void SetTextWithoutNotify(string input) => SetText(input, false);

        public bool isFocused => m_AllowInput;

        /// <summary>Caret and selection as indices into the text.</summary>
        public int stringPosition
        {
            get => m_StringSelectPosition;
            set
            {
                m_StringPosition = m_StringSelectPosition = ClampPosition(value);
            }
        }

        public int caretPosition
        {
            get => m_StringSelectPosition;
            set => stringPosition = value;
        }

        public int selectionAnchorPosition
        {
            get => m_StringPosition;
            set => m_StringPosition = ClampPosition(value);
        }

        public int selectionFocusPosition
        {
            get => m_StringSelectPosition;
            set => m_StringSelectPosition = ClampPosition(value);
        }

        private int ClampPosition(int position) => Mathf.Clamp(position, 0, m_Text.Length);

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        private void SetText(string value, bool sendCallback)
        {
            // Content types such as IntegerNumber or Alphanumeric filter nothing here, while
            // TextMeshPro drops characters that fail the field's validation when text is set.
            value ??= string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
                value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value)
                return;
            m_Text = value;
            m_StringPosition = Math.Min(m_StringPosition, m_Text.Length);
            m_StringSelectPosition = Math.Min(m_StringSelectPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>Shows the text (masked for passwords and PINs) on the text component, or the placeholder when empty.</summary>
        public void ForceLabelUpdate() => UpdateLabel();

        private void UpdateLabel()
        {
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (m_TextComponent == null)
                return;
            bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
            m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
        }

        public void MoveToEndOfLine(bool shift, bool ctrl)
        {
            // The ctrl flag is ignored, and the caret always goes to the end of the whole text.
            // TextMeshPro does that only with ctrl; without it, the caret goes to the end of the
            // current line.
            m_StringSelectPosition = m_Text.Length;
            if (!shift)
                m_StringPosition = m_StringSelectPosition;
        }

        /// <summary>Gives the field the keyboard focus; with onFocusSelectAll the whole text is selected.</summary>
        public void ActivateInputField()
        {
            // Focus is taken in this call, unlike TextMeshPro, which only flags the field and
            // activates it in its next LateUpdate.
            if (m_TextComponent == null || !IsActive() || !IsInteractable())
                return;
            if (m_AllowInput)
                return;
            m_AllowInput = true;
            if (m_OnFocusSelectAll)
            {
                m_StringPosition = 0;
                m_StringSelectPosition = m_Text.Length;
                if (m_Text.Length > 0)
                    m_OnTextSelection.Invoke(m_Text, m_StringPosition, m_StringSelectPosition);
            }
            else
            {
                m_StringPosition = m_StringSelectPosition = m_Text.Length;
            }
        }

        /// <summary>Takes the focus away and ends the edit.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput)
                return;
            m_AllowInput = false;
            if (clearSelection)
                m_StringPosition = m_StringSelectPosition;
            m_OnEndEdit.Invoke(m_Text);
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

        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (isFocused)
                eventData.Use();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            if (!isFocused)
            {
                ActivateInputField();
                return;
            }
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
            eventData?.Use();
        }
    }
}
