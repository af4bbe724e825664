using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.VisualTree;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Attached settings of a menu item's submenu popup: where it opens (PopupPlacementMode) and a
/// control shown in it instead of sub items (CustomPopupContent, e.g. a filter control).
/// </summary>
public static class MenuItemPopupBehavior
{
    public static readonly AttachedProperty<Control?> CustomPopupContentProperty =
        AvaloniaProperty.RegisterAttached<MenuItem, Control?>("CustomPopupContent", typeof(MenuItemPopupBehavior));

    public static readonly AttachedProperty<PlacementMode> PopupPlacementModeProperty =
        AvaloniaProperty.RegisterAttached<MenuItem, PlacementMode>("PopupPlacementMode", typeof(MenuItemPopupBehavior), PlacementMode.RightEdgeAlignedTop);

    static MenuItemPopupBehavior()
    {
        CustomPopupContentProperty.Changed.AddClassHandler<MenuItem>((item, e) =>
        {
            // The content becomes the one item of the submenu, so opening the item shows it.
            item.ItemsSource = e.NewValue is Control content ? new[] { content } : null;
            // The menu item that holds the content takes no focus (a menu focuses the item it selects, which would take
            // the keys from a text box in the content).
            if (e.OldValue is null)
                item.ContainerPrepared += (_, c) => c.Container.Focusable = GetCustomPopupContent(item) is null;
        });
        // The placeholder child its owners give it afterwards, so that its submenu opens, is shown as the content.
        ItemsControl.ItemsSourceProperty.Changed.AddClassHandler<MenuItem>((item, e) =>
        {
            if (GetCustomPopupContent(item) is { } content && e.NewValue is not Control[])
            {
                item.ItemsSource = new[] { content };
            }
        });
        PopupPlacementModeProperty.Changed.AddClassHandler<MenuItem>((item, _) => ApplyPlacement(item));
        MenuItem.TemplateAppliedEvent.AddClassHandler<MenuItem>((item, _) => ApplyPlacement(item));
    }

    public static Control? GetCustomPopupContent(MenuItem item) => item.GetValue(CustomPopupContentProperty);

    public static void SetCustomPopupContent(MenuItem item, Control? value) => item.SetValue(CustomPopupContentProperty, value);

    public static PlacementMode GetPopupPlacementMode(MenuItem item) => item.GetValue(PopupPlacementModeProperty);

    public static void SetPopupPlacementMode(MenuItem item, PlacementMode value) => item.SetValue(PopupPlacementModeProperty, value);

    private static void ApplyPlacement(MenuItem item)
    {
        if (item.IsSet(PopupPlacementModeProperty)
            && item.GetVisualDescendants().OfType<Popup>().FirstOrDefault(p => p.Name == "PART_Popup") is { } popup)
        {
            popup.Placement = GetPopupPlacementMode(item);
        }
    }
}
