using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Keeps a list box from selecting its items, for lists whose items act on their own (menu rows).
/// </summary>
public class ListBoxDisableSelectionBehavior : Behavior<ListBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject != null)
            AssociatedObject.SelectionChanged += OnSelectionChanged;
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        base.OnDetaching();
    }

    private void OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (AssociatedObject is { SelectedItem: not null } listBox)
            listBox.SelectedItem = null;
    }
}
