using System;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace Pelberia.Controls
{
    /// <summary>
    /// A text box that drops typed text not matching Regex (a null or empty Regex lets all text in).
    /// </summary>
    public class TextBoxRegex : TextBox
    {
        public static readonly StyledProperty<string> RegexProperty =
            AvaloniaProperty.Register<TextBoxRegex, string>(nameof(Regex));

        public string Regex
        {
            get => GetValue(RegexProperty);
            set => SetValue(RegexProperty, value);
        }

        // Keeps the TextBox theme and template.
        protected override Type StyleKeyOverride => typeof(TextBox);

        public bool IsInputAllowed(string input) =>
            string.IsNullOrEmpty(Regex) || input == null || System.Text.RegularExpressions.Regex.IsMatch(input, Regex);

        protected override void OnTextInput(TextInputEventArgs e)
        {
            if (!IsInputAllowed(e.Text))
            {
                e.Handled = true;
                return;
            }

            base.OnTextInput(e);
        }
    }
}
