using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Pelberia.Controls
{
    public static class FocusHack
    {
        private static bool _isApplied;

        /// <summary>
        /// Makes every text box of the application select its whole text when it gets the focus,
        /// as SelectAllTextOnGotFocus does for one box; a second call changes nothing.
        /// </summary>
        public static void ApplyHack()
        {
            if (_isApplied)
                return;
            _isApplied = true;
            InputElement.GotFocusEvent.AddClassHandler<TextBox>((tb, e) => SelectAllTexOnTextBoxGotFocus(tb, e));
        }

        public static void SelectAllTextOnGotFocus(this TextBox textBox)
        {
            // Each call adds another handler, so calling twice on one box selects twice per focus.
            textBox.GotFocus += SelectAllTexOnTextBoxGotFocus;
        }

        private static void SelectAllTexOnTextBoxGotFocus(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (!(sender is TextBox tb))
                return;

            // Empty text is skipped because there is nothing to select.
            if (tb.IsAttachedToVisualTree() && !string.IsNullOrEmpty(tb.Text))
            {
                // Selection is posted to run after the focus handling completes, so it is applied
                // once the focus change has settled rather than inside it.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    try
                    {
                        // select text after control gain a focus and when it parent gain a focus also!
                        tb.SelectionStart = 0;
                        tb.SelectionEnd = tb.Text.Length;
                    }
                    catch { }
                });
            }
        }


    }
}
