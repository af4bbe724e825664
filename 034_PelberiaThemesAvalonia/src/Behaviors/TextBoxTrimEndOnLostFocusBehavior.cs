/*
 * Strips trailing white space from a TextBox's text each time the box loses focus, with the
 * handler added on attach and removed on detach.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxTrimEndOnLostFocusBehavior : Behavior<TextBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        AssociatedObject.LostFocus += AssociatedObjectOnLostFocus;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

        AssociatedObject.LostFocus -= AssociatedObjectOnLostFocus;
    }

    private void AssociatedObjectOnLostFocus(object? sender, RoutedEventArgs e)
    {
        var textBox =((TextBox)sender!);
        // TrimEnd touches only the end, so "abc  " becomes "abc" while "  abc" stays as it is;
        // null Text stays null.
        textBox.Text = textBox.Text?.TrimEnd();
    }
}
