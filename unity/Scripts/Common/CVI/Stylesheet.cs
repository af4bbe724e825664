/*
 * Role colours and button themes are kept as serialized lists rather than dictionaries, so an
 * asset can reorder, drop or duplicate entries, and lookups scan the list each time. GetColor
 * falls back to magenta for a role the list lacks. GetButtonColors falls back to the Default
 * theme's entry, and gives null when that is missing too. The field initializers are the colours a
 * sheet made by ScriptableObject.CreateInstance holds, which is what StylesheetManager uses when
 * no asset is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.CVI
{
    /// <summary>
    /// The colours of the app's UI kit: one per colour role (StylableComponent.CviColor), a background and text
    /// colour per button theme (StylableButton.ColorTheme), and the warning, error and grey tones the editor
    /// windows use directly.
    /// </summary>
    public class Stylesheet : ScriptableObject
    {
        /// <summary>
        /// Serializable so Unity saves each role and colour pair in the asset and lists it in the
        /// Inspector.
        /// </summary>
        [Serializable]
        public class RoleColor
        {
            public StylableComponent.CviColor Role;
            public Color Color;
        }

        /// <summary>
        /// StylableButton.ApplyStyle puts Background on the button's target graphic (or its Image)
        /// and Text on its first child label.
        /// </summary>
        [Serializable]
        public class ButtonColors
        {
            public StylableButton.ColorTheme Theme;
            public Color Background;
            public Color Text;
        }

        public Color WarningColor = new Color(1f, 0.925f, 0.298f);
        public Color ErrorColor = new Color(1f, 0.365f, 0.298f);
        /// <summary>
        /// Color32 channels run from 0 to 255 and become 0 to 1 when assigned to a Color, so 64 is
        /// stored as about 0.251, while the Color values above are given on the 0 to 1 scale
        /// directly.
        /// </summary>
        public Color DarkGrayColor = new Color32(64, 64, 72, 255);
        public Color LightGrayColor = new Color32(190, 190, 198, 255);

        /// <summary>
        /// Lists each CviColor exactly once, in the enum's order. None has zero alpha, so a panel
        /// or image with that role is drawn fully transparent.
        /// </summary>
        public List<RoleColor> RoleColors = new List<RoleColor>
        {
            Role(StylableComponent.CviColor.None, new Color(0f, 0f, 0f, 0f)),
            Role(StylableComponent.CviColor.Primary, new Color32(40, 98, 255, 255)),
            Role(StylableComponent.CviColor.Quaternary, new Color32(120, 120, 132, 255)),
            Role(StylableComponent.CviColor.PrimaryText, new Color32(24, 24, 32, 255)),
            Role(StylableComponent.CviColor.SecondaryText, new Color32(96, 96, 108, 255)),
            Role(StylableComponent.CviColor.SubLabel, new Color32(132, 132, 144, 255)),
            Role(StylableComponent.CviColor.White, Color.white),
            Role(StylableComponent.CviColor.Blue, new Color32(40, 98, 255, 255)),
            Role(StylableComponent.CviColor.GreyLight, new Color32(190, 190, 198, 255)),
            Role(StylableComponent.CviColor.GreyDark, new Color32(96, 96, 108, 255)),
            Role(StylableComponent.CviColor.DarkGrey, new Color32(64, 64, 72, 255)),
            Role(StylableComponent.CviColor.Mid, new Color32(150, 150, 160, 255)),
            Role(StylableComponent.CviColor.High, new Color32(24, 24, 32, 255)),
            Role(StylableComponent.CviColor.Important, new Color32(255, 92, 76, 255)),
            Role(StylableComponent.CviColor.Accent4, new Color32(150, 120, 255, 255)),
            Role(StylableComponent.CviColor.Selected, new Color32(210, 224, 255, 255)),
            Role(StylableComponent.CviColor.SelectedHighlight, new Color32(170, 196, 255, 255)),
            Role(StylableComponent.CviColor.Hover, new Color32(232, 238, 255, 255)),
            Role(StylableComponent.CviColor.PanelColorRegular, new Color32(245, 245, 248, 255)),
            Role(StylableComponent.CviColor.ComponentColorDisabled, new Color32(214, 214, 220, 255)),
            Role(StylableComponent.CviColor.DefaultBackgroundBright, new Color32(250, 250, 252, 255)),
            Role(StylableComponent.CviColor.ShallowBackgroundDark, new Color32(228, 228, 234, 255)),
        };

        /// <summary>
        /// Has one entry for each of the 25 ColorTheme values. Names that differ only in case (Dark
        /// and dark; Blue, BLUE and blue) carry identical colours, so either spelling renders the
        /// same.
        /// </summary>
        public List<ButtonColors> ButtonThemes = new List<ButtonColors>
        {
            Theme(StylableButton.ColorTheme.Default, new Color32(40, 98, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.Primary, new Color32(40, 98, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.PrimaryBlue, new Color32(40, 98, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.Confirm, new Color32(40, 98, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.You, new Color32(40, 98, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.Secondary, new Color32(228, 228, 234, 255), new Color32(24, 24, 32, 255)),
            Theme(StylableButton.ColorTheme.cancel, new Color32(228, 228, 234, 255), new Color32(24, 24, 32, 255)),
            Theme(StylableButton.ColorTheme.No, new Color32(228, 228, 234, 255), new Color32(24, 24, 32, 255)),
            Theme(StylableButton.ColorTheme.Faint, new Color32(245, 245, 248, 255), new Color32(96, 96, 108, 255)),
            Theme(StylableButton.ColorTheme.Dark, new Color32(40, 40, 48, 255), Color.white),
            Theme(StylableButton.ColorTheme.dark, new Color32(40, 40, 48, 255), Color.white),
            Theme(StylableButton.ColorTheme.Invert, new Color32(24, 24, 32, 255), Color.white),
            Theme(StylableButton.ColorTheme.Blue, new Color32(60, 130, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.BLUE, new Color32(60, 130, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.blue, new Color32(60, 130, 255, 255), Color.white),
            Theme(StylableButton.ColorTheme.BlueOutline, Color.white, new Color32(60, 130, 255, 255)),
            Theme(StylableButton.ColorTheme.Red, new Color32(255, 92, 76, 255), Color.white),
            Theme(StylableButton.ColorTheme.Error, new Color32(255, 92, 76, 255), Color.white),
            Theme(StylableButton.ColorTheme.DenyRequest, new Color32(255, 92, 76, 255), Color.white),
            Theme(StylableButton.ColorTheme.Important, new Color32(255, 92, 76, 255), Color.white),
            Theme(StylableButton.ColorTheme.YellowPrimary, new Color32(255, 236, 76, 255), new Color32(24, 24, 32, 255)),
            Theme(StylableButton.ColorTheme.Magenta, new Color32(230, 60, 200, 255), Color.white),
            Theme(StylableButton.ColorTheme.White, Color.white, new Color32(24, 24, 32, 255)),
            Theme(StylableButton.ColorTheme.MONO_HOLLOW, new Color(0f, 0f, 0f, 0f), new Color32(24, 24, 32, 255)),
            Theme(StylableButton.ColorTheme.MONO_SILKSCREEN, new Color32(228, 228, 234, 255), new Color32(96, 96, 108, 255)),
        };

        /// <summary>
        /// A role's colour, or magenta when the list has no entry for it.
        /// </summary>
        public Color GetColor(StylableComponent.CviColor role)
        {
            // Find walks the list in order and stops at the first hit, so when a role appears
            // twice, the earlier entry wins.
            RoleColor entry = RoleColors.Find(c => c.Role == role);
            // Magenta makes a missing role visible on screen instead of throwing or leaving an old
            // colour.
            return entry != null ? entry.Color : Color.magenta;
        }

        public ButtonColors GetButtonColors(StylableButton.ColorTheme theme)
        {
            // A theme missing from the asset falls back to Default's colours; if Default is also
            // missing, the second Find returns null.
            return ButtonThemes.Find(t => t.Theme == theme) ?? ButtonThemes.Find(t => t.Theme == StylableButton.ColorTheme.Default);
        }

        /// <summary>
        /// Short factories that keep the initializer lists to one line per entry.
        /// </summary>
        private static RoleColor Role(StylableComponent.CviColor role, Color color) => new RoleColor { Role = role, Color = color };

        private static ButtonColors Theme(StylableButton.ColorTheme theme, Color background, Color text) =>
            new ButtonColors { Theme = theme, Background = background, Text = text };
    }
}
