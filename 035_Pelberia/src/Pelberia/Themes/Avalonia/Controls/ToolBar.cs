using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// A row of tool controls. When the row is wider than the space it gets, the tools not marked
/// IsPreferredDuringOverflow are hidden, last first, until the rest fits; marked tools stay.
/// </summary>
public class ToolBar : ItemsControl
{
    public static readonly AttachedProperty<bool> IsPreferredDuringOverflowProperty =
        AvaloniaProperty.RegisterAttached<ToolBar, Control, bool>("IsPreferredDuringOverflow");

    public static readonly StyledProperty<HorizontalAlignment> HorizontalContentAlignmentProperty =
        ContentControl.HorizontalContentAlignmentProperty.AddOwner<ToolBar>();

    private static readonly FuncTemplate<Panel?> DefaultPanel =
        new(() => new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center });

    static ToolBar()
    {
        ItemsPanelProperty.OverrideDefaultValue<ToolBar>(DefaultPanel);
    }

    /// <summary>Where the row of tools sits across the bar.</summary>
    public HorizontalAlignment HorizontalContentAlignment
    {
        get => GetValue(HorizontalContentAlignmentProperty);
        set => SetValue(HorizontalContentAlignmentProperty, value);
    }

    public static bool GetIsPreferredDuringOverflow(Control control) => control.GetValue(IsPreferredDuringOverflowProperty);

    public static void SetIsPreferredDuringOverflow(Control control, bool value) => control.SetValue(IsPreferredDuringOverflowProperty, value);

    // The width each tool had when last shown, so hidden tools still count when the space grows.
    private readonly Dictionary<Control, double> _toolWidths = new();

    protected override Size MeasureOverride(Size availableSize)
    {
        if (ItemsPanelRoot is { } panel && panel.HorizontalAlignment != HorizontalContentAlignment)
        {
            panel.HorizontalAlignment = HorizontalContentAlignment;
        }

        var size = base.MeasureOverride(availableSize);
        var tools = GetRealizedContainers().ToList();
        foreach (var tool in tools.Where(t => t.IsVisible))
        {
            _toolWidths[tool] = tool.DesiredSize.Width;
        }

        // Hides the tools that may go, from the end, until the row fits.
        var hidden = new HashSet<Control>();
        var width = tools.Sum(t => _toolWidths.GetValueOrDefault(t));
        for (var i = tools.Count - 1; i >= 0 && width > availableSize.Width; i--)
        {
            if (!GetIsPreferredDuringOverflow(tools[i]))
            {
                hidden.Add(tools[i]);
                width -= _toolWidths.GetValueOrDefault(tools[i]);
            }
        }

        var changed = false;
        foreach (var tool in tools)
        {
            var visible = !hidden.Contains(tool);
            if (tool.IsVisible != visible)
            {
                tool.IsVisible = visible;
                changed = true;
            }
        }

        return changed ? base.MeasureOverride(availableSize) : size;
    }
}
