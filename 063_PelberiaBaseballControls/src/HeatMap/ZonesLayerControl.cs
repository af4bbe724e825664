using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace Pelberia.Baseball.Controls.HeatMap;

/// <summary>
/// A layer of zones: the shapes of its template that carry ZoneMetadata.Data, in template order.
/// The item at an index takes the zone at the same index; its container (a ZoneItem) paints and
/// marks that zone's shape, and a press on an enabled shape adds the zone to the selection or
/// takes it out.
/// </summary>
public class ZonesLayerControl : ItemsControl
{
    private static readonly ITemplate<Panel?> CanvasPanel = new FuncTemplate<Panel?>(() => new Canvas());

    public ZonesLayerControl()
    {
        ItemsPanel = CanvasPanel;
    }

    public List<UIZoneDefinition> Zones { get; } = new();

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        Zones.Clear();
        Zones.AddRange(this.GetVisualDescendants().OfType<Shape>()
            .Where(s => ZoneMetadata.GetData(s) is not null)
            .Select(s => new UIZoneDefinition(s, ZoneMetadata.GetData(s))));
    }

    protected override bool NeedsContainerOverride(object? item, int index, out object? recycleKey)
    {
        recycleKey = null;
        return true;
    }

    protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey) =>
        index < Zones.Count ? new ZoneItem(Zones[index]) : new ListBoxItem();

    protected override void PrepareContainerForItemOverride(Control container, object? item, int index)
    {
        base.PrepareContainerForItemOverride(container, item, index);

        if (container is ZoneItem zoneItem)
            PrepareContainerOverride(zoneItem, item!);
    }

    protected virtual void PrepareContainerOverride(ZoneItem container, object item)
    {
    }

    /// <summary>The zones now selected.</summary>
    public IEnumerable<ZoneItem> SelectedZones => Zones.Select(z => ZoneItem.GetZoneItem(z.ZoneShape)).Where(i => i?.IsSelected == true)!;

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);

        if (e.Source is not Shape shape || ZoneItem.GetZoneItem(shape) is not { IsEnabled: true } pressed)
            return;

        var oldSelection = SelectedZones.ToArray();
        var newSelection = pressed.IsSelected ? oldSelection.Where(i => i != pressed).ToArray() : oldSelection.Append(pressed).ToArray();
        OnSelectionChanged(oldSelection, newSelection);
        e.Handled = true;
    }

    /// <summary>
    /// Selects the zones of the new selection and clears the others of the old one.
    /// </summary>
    protected virtual void OnSelectionChanged(IEnumerable<ZoneItem> oldSelection, IEnumerable<ZoneItem> newSelection)
    {
        foreach (var item in oldSelection.Except(newSelection))
            item.IsSelected = false;
        foreach (var item in newSelection)
            item.IsSelected = true;
    }
}
