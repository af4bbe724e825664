/*
 * Marks LostFocus on a TextBoxEx as handled while its context menu is open, so listeners later on
 * the route that skip handled events do not react to that focus loss.
 */
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxPreventLostFocusOnContextMenuBehavior : Behavior<TextBoxEx>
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
        // The property pattern fails when the box or its ContextMenu is null, so a box without a
        // menu never has the event marked.
        if (AssociatedObject is { ContextMenu.IsOpen: true })
            e.Handled = true;
    }
}
