/*
 * A list item placed on a heat map layer that wraps one data object as its content and records
 * which grid cell holds it. Assigning Cell keeps that cell's Items collection in step with the
 * item. The item also carries positions and cell type and group values for the layer to read and
 * write. A read-only IsMouseOver property mirrors the pointer-over state and raises its own change
 * notices.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Controls.HeatMap.Contracts;
using System;

namespace TelvaRia.Controls.HeatMap;

public class HeatMapLayerItem : ListBoxItem, IHeatMapLayerItem
{
    public HeatMapLayerItem()
    {
    }

    /// <summary>
    /// Writing this field directly bypasses the Cell setter, so the cell's Items collection is not
    /// updated.
    /// </summary>
    public HeatMapPossitionGridCell _cell;
    static DirectProperty<HeatMapLayerItem, bool> IsMouseOverProperty;
    private IHeatMapLayer _layer;

    public static readonly StyledProperty<Point> OriginalLogicalPositionProperty = AvaloniaProperty.Register<HeatMapLayerItem, Point>(
        nameof(OriginalLogicalPosition));

    public static readonly StyledProperty<string> ItemCellTypeProperty
        = 
        AvaloniaProperty.Register<HeatMapLayerItem, string>(
            nameof(ItemCellType));

    public static readonly StyledProperty<string> ItemCellGroupProperty =
        AvaloniaProperty.Register<HeatMapLayerItem, string>(
            nameof(ItemCellGroup));

    static HeatMapLayerItem()
    {
        IsMouseOverProperty = AvaloniaProperty.RegisterDirect<HeatMapLayerItem, bool>(
                nameof(IsMouseOver),
                v => v.IsMouseOver);
        InputElement.IsPointerOverProperty.Changed.AddClassHandler<HeatMapLayerItem>(
            (t, v) =>
            {
                t.RaisePropertyChanged(
                    IsMouseOverProperty,
                    (bool)v.OldValue,
                    (bool)v.NewValue);
            });
        // With clipping off, the item's visuals can extend past its arranged bounds.
        ClipToBoundsProperty.OverrideDefaultValue<HeatMapLayerItem>
        (false);
    }

    public HeatMapPossitionGridCell Cell
    {
        get => _cell;
        // The item leaves the old cell's Items before joining the new one; reassigning the same
        // cell removes and re-adds it, and null just detaches it.
        set
        {
            if (_cell != null)
            {
                _cell.Items.Remove(this);
            }
            _cell = value;
            if (_cell != null && !_cell.Items.Contains(this))
            {
                _cell.Items.Add(this);
            }
        }
    }

    public object DataItem
    {
        get => Content;
        set => Content = value;
    }

    public Point ElementPosition { get; set; }

    public bool IsMouseOver
    {
        get => IsPointerOver;
        // Writes are ignored; the value always comes from IsPointerOver.
        set
        {
        }
    }

    public IHeatMapLayer Layer
    {
        get => _layer;
        set => _layer = value;
    }

    public Point LogicalPosition { get; set; }
    public Point OriginalElementPosition { get; set; }

    public Point OriginalLogicalPosition
    {
        get => GetValue(OriginalLogicalPositionProperty);
        set => SetValue(OriginalLogicalPositionProperty, value);
    }

    public string ItemCellType
    {
        get => GetValue(ItemCellTypeProperty);
        set => SetValue(ItemCellTypeProperty, value);
    }

    public string ItemCellGroup
    {
        get => GetValue(ItemCellGroupProperty);
        set => SetValue(ItemCellGroupProperty, value);
    }

    public HeatMapPossitionGridCell OriginalPossitionCell { get; set; }
}
