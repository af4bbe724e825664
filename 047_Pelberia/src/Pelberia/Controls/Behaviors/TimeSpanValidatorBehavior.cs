/*
 * Limits a TextBox to timestamps of the form hh:mm:ss.fff. Tunnelled key and text-input handlers
 * block non-digit characters and any edit that would remove a ':' or '.' separator. A subscription
 * to Text checks each new value against a regex. A matching value becomes the last valid text and,
 * when a callback was given, is parsed and passed on as a TimeSpan. A non-matching value is
 * replaced asynchronously with the last valid text. An optional second callback runs when the box
 * loses focus.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;

namespace Pelberia.Controls.Behaviors
{
    public class TimeSpanValidatorBehavior : BehaviorBase<TextBox>
    {
        private const string hhmmssfffFormat = @"hh\:mm\:ss\.fff";
        /// <summary>
        /// The hour, minute and second groups each take 0 to 2 digits and the fraction takes 0 to
        /// 3, but every separator is required; e.g. "1::5." matches and "1:2" does not.
        /// </summary>
        private const string DataStartTimePattern = @"^(?<Hour>(\d){0,2}):(?<Minute>(\d){0,2}):(?<Second>(\d){0,2})\.(?<Fragments>(\d){0,3})$";

        private readonly Action<TimeSpan> _onValidInputAction;
        private readonly Action _onFocusLostAction;

        private CompositeDisposable _disposables;

        /// <summary>
        /// The fallback text used before any valid value has been seen.
        /// </summary>
        private string _lastValidTimestamp = "00:00:00.000";

        private readonly Regex _dataStartTimeRegex = new Regex(DataStartTimePattern, RegexOptions.CultureInvariant);

        public TimeSpanValidatorBehavior(TextBox textBox,
                                         Action<TimeSpan> onValidInputAction = default,
                                         Action onFocusLostAction = default) : base(textBox)
        {
            _onValidInputAction = onValidInputAction;
            _onFocusLostAction = onFocusLostAction;
        }

        protected override void OnAttached()
        {
            // 12 characters is the longest text the pattern allows: 2+1+2+1+2+1+3.
            AssociatedObject.MaxLength = 12;

            AssociatedObject.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
            AssociatedObject.AddHandler(InputElement.TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);

            if (_onFocusLostAction is not null)
                AssociatedObject.AddHandler(InputElement.LostFocusEvent, OnFocusLost, RoutingStrategies.Bubble);

            _disposables = new CompositeDisposable
            {
                AssociatedObject
                    .GetObservable(TextBox.TextProperty)
                    .Subscribe(text =>
                    {
                        if (text == null)
                            return;

                        var match = _dataStartTimeRegex.Match(text);
                        if (match.Success)
                        {
                            var hour = match.Groups["Hour"].Value;
                            var minute = match.Groups["Minute"].Value;
                            var second = match.Groups["Second"].Value;
                            var fragments = match.Groups["Fragments"].Value;

                            // Empty groups become "0", so "1::5." is rebuilt as "1:0:5.0" before
                            // parsing.
                            hour = string.IsNullOrWhiteSpace(hour) ? "0" : hour;
                            minute = string.IsNullOrWhiteSpace(minute) ? "0" : minute;
                            second = string.IsNullOrWhiteSpace(second) ? "0" : second;
                            fragments = string.IsNullOrWhiteSpace(fragments) ? "0" : fragments;

                            var castTimeSpan = $"{hour}:{minute}:{second}.{fragments}";

                            _lastValidTimestamp = castTimeSpan;

                            // When the exact hh:mm:ss.fff parse fails, a general invariant-culture
                            // parse of the same string is tried, and the callback runs only if one
                            // of the two succeeds.
                            if (_onValidInputAction is not null &&
                               (TimeSpan.TryParseExact(castTimeSpan, hhmmssfffFormat, CultureInfo.InvariantCulture, out var timeSpan) ||
                                TimeSpan.TryParse(castTimeSpan, CultureInfo.InvariantCulture, out timeSpan)))
                            {
                                _onValidInputAction(timeSpan);
                            }
                        }
                        else
                        {
                            // The restore runs through the dispatcher, outside the current Text
                            // change notification, and then moves the caret back one position.
                            Dispatcher.UIThread.InvokeAsync(() =>
                            {
                                AssociatedObject.SetValue(TextBox.TextProperty, _lastValidTimestamp);
                                AssociatedObject.CaretIndex--;
                            });
                        }
                    })
            };
        }

        protected override void OnDetached()
        {
            if (_disposables is not null)
            {
                _disposables.Dispose();
                _disposables = null;
            }
            AssociatedObject.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
            AssociatedObject.RemoveHandler(InputElement.TextInputEvent, OnTextInput);
            if (_onFocusLostAction is not null)
                AssociatedObject.RemoveHandler(InputElement.LostFocusEvent, OnFocusLost);
        }

        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Source is not TextBox tb)
                return;
            switch (e.Key)
            {
                // Prevent delete/backspace on special characters
                case Key.Back:
                    // With no selection, Backspace is swallowed when the character left of the
                    // caret is a separator; e.g. in "12:34:56.789" with the caret at 3, nothing is
                    // deleted.
                    if (tb.SelectionStart == tb.SelectionEnd &&
                        tb.CaretIndex > 0 &&
                        tb.Text.Length >= tb.CaretIndex &&
                        (tb.Text[tb.CaretIndex - 1] == ':' || tb.Text[tb.CaretIndex - 1] == '.'))
                        e.Handled = true;
                    break;
                case Key.Delete:
                    // Delete gets the same treatment for the character right of the caret.
                    if (tb.SelectionStart == tb.SelectionEnd &&
                        tb.Text?.Length > tb.CaretIndex &&
                        (tb.Text[tb.CaretIndex] == ':' || tb.Text[tb.CaretIndex] == '.'))
                        e.Handled = true;
                    break;
            }
            // Any key other than a directional navigation key is swallowed while the selection
            // contains a separator; arrow keys still work, so the selection can be changed.
            if (e.Key.ToNavigationDirection()?.IsDirectional() != true &&
                (tb.SelectedText.Contains(':', StringComparison.InvariantCultureIgnoreCase) || tb.SelectedText.Contains('.', StringComparison.InvariantCultureIgnoreCase)))
            {
                e.Handled = true;
            }
        }
        private void OnTextInput(object? sender, TextInputEventArgs e)
        {
            var tb = (TextBox)sender;
            // Only single-character input is filtered here; longer input, such as pasted text, is
            // checked only by the Text subscription.
            if (e.Text?.Length == 1)
            {
                var textAsChar = e.Text[0];
                // The character is rejected if it is not a digit or if the current selection
                // contains ':' or '.'.
                if (!(char.IsDigit(textAsChar) && !tb.SelectedText.Contains(':', StringComparison.InvariantCultureIgnoreCase)) ||
                     tb.SelectedText.Contains('.', StringComparison.InvariantCultureIgnoreCase))
                    e.Handled = true;
            }
        }

        private void OnFocusLost(object sender, RoutedEventArgs e) => _onFocusLostAction?.Invoke();
    }
}
