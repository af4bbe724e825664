/*
 * Moves a selection off a disabled item. If the selected item's IsEnabled is false, the selection
 * moves to the next enabled item at or after it, then to the first enabled item, and is cleared if
 * no item is enabled.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Xaml.Interactivity;
using Pelberia.Controls.Interfaces;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class PreventSelectingDisabledItemBehavior : Behavior<SelectingItemsControl>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject == null) return;

        AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.SelectionChanged -= AssociatedObjectOnSelectionChanged;
    }


    private void AssociatedObjectOnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (AssociatedObject.SelectedItem is IWithIsEnabled{IsEnabled: false})
        {
            var items = AssociatedObject.Items.OfType<IWithIsEnabled>().ToArray();

            // The index is taken in the filtered array, so only IWithIsEnabled items count. With A
            // enabled, B disabled and C enabled, selecting B yields C, and selecting a disabled
            // last item falls back to A.
            var itemsBelowSelectedItem = items.Skip(System.Array.IndexOf(items, AssociatedObject.SelectedItem));

            var itemToSelect = itemsBelowSelectedItem.FirstOrDefault(c => c.IsEnabled);

            itemToSelect ??= items.FirstOrDefault(c => c.IsEnabled);

            // This assignment raises SelectionChanged again, but the new item is enabled or null,
            // so the check does not repeat.
            AssociatedObject.SelectedItem = itemToSelect;
        }
    }
}
