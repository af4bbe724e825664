using UnityEngine;

namespace Common.CVI
{
    /// <summary>
    /// Base of the UI pieces that take their colours from the style sheet by role (CviColor) instead of
    /// holding their own: each applies its style when it is enabled and again whenever its role changes.
    /// </summary>
    public abstract class StylableComponent : MonoBehaviour
    {
        /// <summary>The colour roles of the style sheet.</summary>
        public enum CviColor
        {
            None,
            Primary,
            Quaternary,
            PrimaryText,
            SecondaryText,
            SubLabel,
            White,
            Blue,
            GreyLight,
            GreyDark,
            DarkGrey,
            Mid,
            High,
            Important,
            Accent4,
            Selected,
            SelectedHighlight,
            Hover,
            PanelColorRegular,
            ComponentColorDisabled,
            DefaultBackgroundBright,
            ShallowBackgroundDark,
        }

        /// <summary>The current style sheet's colour for the role.</summary>
        public static Color GetCviColor(CviColor color)
        {
            return StylesheetManager.GetStylesheet().GetColor(color);
        }

        protected virtual void OnEnable()
        {
            ApplyStyle();
        }

        /// <summary>Sets the component's graphics to the style sheet's colours for its roles.</summary>
        public abstract void ApplyStyle();
    }
}
