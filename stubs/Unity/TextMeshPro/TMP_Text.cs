// Stand-in for TextMeshPro's text components (com.unity.textmeshpro, namespace TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro,
// FontStyles, TMP_TextInfo and TMPro_ExtensionMethods. No glyphs are laid out or drawn: the text, style and size are kept, OnPreRenderText is
// raised once a frame after the text changed (where TextMeshPro rebuilds its mesh), and the preferred size is
// estimated from the characters and the font size.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0x0,
        Bold = 0x1,
        Italic = 0x2,
        Underline = 0x4,
    }

    /// <summary>What the last layout of a text produced.</summary>
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        /// <summary>Width of an average glyph and height of a line, as fractions of the font size.</summary>
        private const float CharacterWidth = 0.5f;
        private const float LineHeight = 1.2f;

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;

        private bool m_havePropertiesChanged = true;
        private TMP_TextInfo m_textInfo;

        /// <summary>Raised before the text is rendered, after each change.</summary>
        public event Action<TMP_TextInfo> OnPreRenderText;

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value)
                    return;
                m_text = value ?? string.Empty;
                m_havePropertiesChanged = true;
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public float fontSize
        {
            get => m_fontSize;
            set
            {
                if (m_fontSize == value)
                    return;
                m_fontSize = value;
                m_havePropertiesChanged = true;
            }
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set
            {
                if (m_fontStyle == value)
                    return;
                m_fontStyle = value;
                m_havePropertiesChanged = true;
            }
        }

        public TMP_TextInfo textInfo => m_textInfo ??= new TMP_TextInfo(this);

        public float preferredHeight => GetPreferredValues(m_text).y;

        public Vector2 GetPreferredValues() => GetPreferredValues(m_text);

        /// <summary>The size the text would take unwrapped: its longest line wide and its lines tall.</summary>
        public Vector2 GetPreferredValues(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Vector2.zero;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.Length);
            return new Vector2(longest * m_fontSize * CharacterWidth, lines.Length * m_fontSize * LineHeight);
        }

        /// <summary>The point where TextMeshPro regenerates a changed text's mesh.</summary>
        protected virtual void LateUpdate()
        {
            if (!m_havePropertiesChanged)
                return;
            m_havePropertiesChanged = false;
            OnPreRenderText?.Invoke(textInfo);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>A text in the world, not on a canvas.</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>TextMeshPro's helper extensions; the scripts only name the class.</summary>
    public static class TMPro_ExtensionMethods
    {
    }
}
