using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Common.CVI
{
    /// <summary>
    /// A button coloured by its theme in the style sheet: the theme's background on the button's graphic, its
    /// text colour on the label. Setting ButtonColorTheme restyles it at once.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class StylableButton : StylableComponent
    {
        /// <summary>The button themes of the style sheet; names that differ only in case are the same theme.</summary>
        public enum ColorTheme
        {
            Default,
            Primary,
            Secondary,
            Dark,
            dark,
            Blue,
            BLUE,
            blue,
            PrimaryBlue,
            BlueOutline,
            Red,
            Error,
            DenyRequest,
            No,
            cancel,
            You,
            Confirm,
            Important,
            YellowPrimary,
            Magenta,
            White,
            Invert,
            Faint,
            MONO_HOLLOW,
            MONO_SILKSCREEN,
        }

        [SerializeField] private ColorTheme _buttonColorTheme = ColorTheme.Default;

        public ColorTheme ButtonColorTheme
        {
            get => _buttonColorTheme;
            set
            {
                _buttonColorTheme = value;
                ApplyStyle();
            }
        }

        public override void ApplyStyle()
        {
            Stylesheet.ButtonColors colors = StylesheetManager.GetStylesheet().GetButtonColors(_buttonColorTheme);
            Button button = GetComponent<Button>();
            Graphic background = button != null && button.targetGraphic != null ? button.targetGraphic : GetComponent<Image>();
            if (background != null) background.color = colors.Background;
            TMP_Text label = GetComponentInChildren<TMP_Text>(true);
            if (label != null) label.color = colors.Text;
        }
    }
}
