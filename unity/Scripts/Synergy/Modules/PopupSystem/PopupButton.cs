using System;
using Common.CVI;

namespace Synergy.Modules.PopupSystem
{
    /// <summary>A button of a popup: its label, what it does (the popup closes after it) and its colour theme.</summary>
    public class PopupButton
    {
        public string Text;
        public Action OnPressed;
        public StylableButton.ColorTheme ColorTheme;

        public PopupButton(string text, Action onPressed = null, StylableButton.ColorTheme btnStyle = StylableButton.ColorTheme.Default)
        {
            Text = text;
            OnPressed = onPressed;
            ColorTheme = btnStyle;
        }

        public void SetText(string text)
        {
            Text = text;
        }

        public void SetColor(StylableButton.ColorTheme colorTheme)
        {
            ColorTheme = colorTheme;
        }
    }
}
