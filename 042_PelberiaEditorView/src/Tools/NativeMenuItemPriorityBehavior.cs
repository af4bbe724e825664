/*
 * Defines an integer Priority attached property for native menu items, accessed through static
 * helpers and used to order reinserted menu items; unset items read 0 and bindings default to
 * one-time.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace Pelberia.Editor.View.Tools;

public class NativeMenuItemPriorityBehavior : AvaloniaObject
{
    public static readonly AttachedProperty<int> PriorityProperty = AvaloniaProperty.RegisterAttached<
        NativeMenuItemPriorityBehavior, NativeMenuItemBase, int>("Priority", defaultBindingMode: BindingMode.OneTime);

    public static void SetPriority(AvaloniaObject element, int value)
    {
        element.SetValue(PriorityProperty, value);
    }

    public static int GetPriority(AvaloniaObject element)
    {
        return element.GetValue(PriorityProperty);
    }
}
