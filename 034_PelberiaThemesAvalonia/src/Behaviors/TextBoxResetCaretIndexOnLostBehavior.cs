/*
 * Moves a TextBoxEx caret back to index 0 whenever the box loses focus, with the handler added on
 * attach and removed on detach.
 */
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxResetCaretIndexOnLostBehavior : Behavior<TextBoxEx>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        AssociatedObject.LostFocus += OnAssociatedObjectLostFocus;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

        AssociatedObject.LostFocus -= OnAssociatedObjectLostFocus;
    }

    private void OnAssociatedObjectLostFocus(object? sender, RoutedEventArgs e)
    {
        // Null Text is skipped; any other text, including an empty string, gets its caret reset to
        // the start.
        if (AssociatedObject?.Text != null)
            AssociatedObject.CaretIndex = 0;
    }
}
