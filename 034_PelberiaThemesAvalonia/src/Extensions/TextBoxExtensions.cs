using Avalonia.Controls;
using Avalonia.Threading;

namespace Pelberia.Themes.Avalonia.Extensions;

public static class TextBoxExtensions
{
    public static void SelectAllWithSetCaretStart(this TextBox tb, Dispatcher dispatcher)
    {
        // Posted so it runs after the current input handling, which would otherwise reset the
        // caret or selection.
        dispatcher.Post(() =>
            {
                tb.CaretIndex = 0;
                tb.SelectAll();
            }
        );
    }
}
