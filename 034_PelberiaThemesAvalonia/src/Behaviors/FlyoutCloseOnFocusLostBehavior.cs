/*
 * Hides the flyout of the nearest enclosing Button whenever the attached control loses focus.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class FlyoutCloseOnFocusLostBehavior : Behavior<Control>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.LostFocus += OnLostFocus;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.LostFocus -= OnLostFocus;
    }

    private void OnLostFocus(object? sender, RoutedEventArgs e)
    {
        // Logical ancestors are walked from the closest outward, so the innermost Button is the
        // one whose flyout is hidden.
        var button = AssociatedObject?.GetLogicalAncestors().OfType<Button>().FirstOrDefault();
        if (button == null) return;
        button.Flyout?.Hide();
    }
}
