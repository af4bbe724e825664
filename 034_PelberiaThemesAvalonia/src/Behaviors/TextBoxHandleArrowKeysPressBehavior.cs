/*
 * Marks arrow-key KeyDown events on a TextBox as handled; the handler is added on attach and
 * removed on detach.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxHandleArrowKeysPressBehavior : Behavior<TextBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        AssociatedObject.KeyDown += OnAssociatedObjectKeyDown;
    }

    /// <summary>
    /// Virtual, so a subclass can change which keys are swallowed. Handlers later on the route that
    /// skip handled events ignore Left, Right, Up and Down; every other key passes through
    /// unchanged.
    /// </summary>
    protected virtual void OnAssociatedObjectKeyDown(object? sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Left:
            case Key.Right:
            case Key.Up:
            case Key.Down:
                e.Handled = true;
                break;
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

        AssociatedObject.KeyDown -= OnAssociatedObjectKeyDown;
    }
}
