/*
 * A text box for whole-minute periods. While typing, only digits and colons get through. On focus
 * loss the text is read either as a whole number or as m:ss / mm:ss. If its minutes lie between
 * Minimum and Maximum inclusive, it is rewritten as two-digit minutes followed by ":00"; otherwise
 * the text from focus gain is put back. For example, "5:30" becomes "05:00" and "7" becomes
 * "07:00".
 */
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace TelvaRia.Controls
{
    public sealed class PeriodTimeTextInput : TextBox
    {
        /// <summary>
        /// Both bounds are registered without a default, so they start at 0; unless they are set,
        /// only 0 passes the final check.
        /// </summary>
        public static readonly StyledProperty<int> MinimumProperty = AvaloniaProperty.Register<PeriodTimeTextInput, int>(nameof(Minimum));

        public static readonly StyledProperty<int> MaximumProperty = AvaloniaProperty.Register<PeriodTimeTextInput, int>(nameof(Maximum));

        private static readonly Regex _validationRegex = new Regex(@"^(?<Minutes>[0-9]{1,2}):[0-9]{2}$");

        /// <summary>
        /// Matches any run of digits and colons, including the empty string. Odd shapes such as
        /// "::" therefore pass while typing and are rejected only on focus loss.
        /// </summary>
        private static readonly Regex _inputRegex = new Regex(@"^(?:\d|:)*$");

        private string _beforeChangeValue;

        public int Minimum
        {
            get => GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public int Maximum
        {
            get => GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        protected override void OnGotFocus(GotFocusEventArgs e)
        {
            base.OnGotFocus(e);

            // Snapshot that RevertValue restores when the final check fails.
            _beforeChangeValue = Text;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            if (HasValidFinalValue(Text))
            {
                FormatValue();
            }
            else
            {
                RevertValue();
            }
        }

        protected override void OnTextInput(TextInputEventArgs e)
        {
            if (HasValidIntermediateValue(e.Text))
            {
                base.OnTextInput(e);
            }
        }

        private void FormatValue()
        {
            // D2 pads to at least two digits, so 120 with a large enough Maximum becomes "120:00".
            Text = $"{GetInputValue(Text):D2}:00";
        }

        private int GetInputValue(string text)
        {
            // .Value is reached only after HasValidFinalValue has confirmed a non-null result.
            return GetInputValueIfValid(text).Value;
        }

        private int? GetInputValueIfValid(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            // Text is either a simple int value (parsed)
            if (int.TryParse(text, out var numeric))
            {
                return numeric;
            }

            // text is either an "mm:ss" value (extracted & parsed)
            var match = _validationRegex.Match(text);
            // Text that is neither a whole number nor m:ss or mm:ss yields no value, so it
            // reverts.
            return match.Success ? int.Parse(match.Groups["Minutes"].Value) : null;
        }

        private void RevertValue()
        {
            Text = _beforeChangeValue;
        }

        private bool HasValidIntermediateValue(string text)
        {
            return text is not null && _inputRegex.Match(text).Success;
        }

        private bool HasValidFinalValue(string text)
        {
            var numericValue = GetInputValueIfValid(text);

            if (numericValue is null)
            {
                return false;
            }

            return numericValue.Value >= Minimum && numericValue.Value <= Maximum;
        }
    }
}
