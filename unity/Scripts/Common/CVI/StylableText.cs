/*
 * Colours the TMP text with the style sheet's colour for its role, each time the component is
 * enabled and each time TextColor is assigned.
 */
using TMPro;
using UnityEngine;

namespace Common.CVI
{
    /// <summary>A text coloured by its role in the style sheet.</summary>
    [RequireComponent(typeof(TMP_Text))]
    public class StylableText : StylableComponent
    {
        [SerializeField] private CviColor _textColor = CviColor.PrimaryText;

        public CviColor TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                ApplyStyle();
            }
        }

        public override void ApplyStyle()
        {
            TMP_Text text = GetComponent<TMP_Text>();
            // A role with no entry in the sheet shows as magenta (see Stylesheet.GetColor).
            if (text != null) text.color = GetCviColor(_textColor);
        }
    }
}
