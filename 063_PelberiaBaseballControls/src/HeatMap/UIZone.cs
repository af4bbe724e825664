/*
 * Builds zone models over shapes from a zones layer control, and turns a layer into a
 * ZonesContainer that hit tests each zone either against a set of grid cells or against the
 * shape's geometry. ZoneItem is a list entry tied to one zone shape. It pushes its background,
 * opacity and selection state onto the shape through bindings, and the shape points back to it
 * through an attached property.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Reactive;
using Pelberia.Baseball.UIModel.HeatMap;
using Pelberia.Core.HeatMap;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Controls.HeatMap;

public class UIZoneDefinition
{
    public UIZoneDefinition(Shape shape, ZoneMetadata data)
    {
        ZoneShape = shape;
        // The name is read from the shape once; later renames of the shape do not reach it.
        Name = shape.Name;
        Data = data;
    }

    public Shape ZoneShape { get; }
    public string Name { get; }
    public ZoneMetadata Data { get; }
    public override string ToString() => Name;

}


/// <summary>
/// Managed group of zones with grid definition
/// </summary>
public class UIZoneLayer
{
    public UIZoneLayer(ZonesLayerControl layer, HMGrid hmgrid)
    {
        ZonesLayer = layer;
        Name = layer.Name;
        Zones = layer.Zones;
        HMGrid = hmgrid;
    }

    public string Name { get; }
    public List<UIZoneDefinition> Zones { get; }
    public ZonesLayerControl ZonesLayer { get; }
    public HMGrid HMGrid { get; }
    public override string ToString() => Name;

    public ZonesContainer CreateZonesContainer()
    {
        var layer = this;
        var co = new ZonesContainer(layer.Name, HMGrid.InputSettings);
        foreach (var zone in layer.Zones)
        {
            var shape = zone.ZoneShape;
            // The shape's parent is the frame that incoming pixel points are taken to be in.
            var canvas = shape.Parent as Control;
            co.AddZoneFromCallback(zone.Name, (pointUnits, pointPixels) =>
            {
                // A zone listing grid cells ignores its shape: the point's cell must appear as a
                // row and column pair, so a point in row 2, column 3 matches only if (2, 3) is
                // listed, and a point outside the grid never matches.
                if (zone.Data.FromCellsData != null && Helpers.Any(zone.Data.FromCellsData))
                {
                    var cell = HMGrid.GetCellForPoint(pointPixels, false);
                    if (cell == null)
                        return false;
                    var d = new Tuple<int, int>(cell.Row.Index, cell.Column.Index);

                    return zone.Data.FromCellsData.Contains(d);
                }
                return ContainsInShape(pointPixels, shape, canvas);
            });
        }
        return co;
    }

    /// <summary>
    /// The point is moved from canvas space into the shape, then scaled by geometry size over drawn
    /// size so a stretched shape is tested against its own geometry; geometry 100 wide drawn 200
    /// wide gives scale 0.5, so x 150 becomes 75.
    /// </summary>
    internal static bool ContainsInShape(Point point, Shape p, Control canvas)
    {
        // canvas
        var pointInPath = canvas.TransformPoint(point, p);

        // p = Shape
        var defBounds = p.DefiningGeometry.Bounds;
        var boundsPixels = p.Bounds;

        // actual area, scale factor back to actual sizes
        var scale = new Vector(defBounds.Width / boundsPixels.Width, defBounds.Height / boundsPixels.Height);
        var scaled2 = new Point(pointInPath.X * scale.X, pointInPath.Y * scale.Y);

        var fillArea = p.DefiningGeometry.FillContains(scaled2);
        return fillArea;
    }

}



public class ZoneItem : ListBoxItem
{
    public static readonly AttachedProperty<ZoneItem> ZoneItemProperty =
           AvaloniaProperty.RegisterAttached<ZoneItem, Shape, ZoneItem>("ZoneItem");

    public static readonly DirectProperty<ZoneItem, IBrush?> ZoneBackgroundProperty =
        AvaloniaProperty.RegisterDirect<ZoneItem, IBrush?>(
            nameof(ZoneBackground),
            c => c.ZoneBackground,
            (c, v) => c.ZoneBackground = v);

    public static readonly DirectProperty<ZoneItem, double> ZoneOpacityProperty =
        AvaloniaProperty.RegisterDirect<ZoneItem, double>(
            nameof(ZoneOpacity),
            c => c.ZoneOpacity,
            (c, v) => c.ZoneOpacity = v);

    IBrush? _zoneBackground;
    /// <summary>
    /// Opacity starts at 0, and since it is bound to the shape's opacity, the shape stays invisible
    /// until a value is set.
    /// </summary>
    double _zoneOpacity;

    public ZoneItem(UIZoneDefinition zone)
    {
        Zone = zone;
        // Lets code that only holds the shape find its list item.
        SetZoneItem(zone.ZoneShape, this);

        zone.ZoneShape.Bind(Shape.FillProperty, this.GetObservable(ZoneBackgroundProperty));
        zone.ZoneShape.Bind(Visual.OpacityProperty, this.GetObservable(ZoneOpacityProperty));

        // selected
        var isSelectedO = this.GetObservable(ListBoxItem.IsSelectedProperty);
        // Selection outlines the shape in gray 4 units thick and lifts its ZIndex from 1 to 100 so
        // it draws above its neighbours.
        zone.ZoneShape.Bind(Shape.StrokeProperty, isSelectedO.Select(v => v ? Brushes.Gray : null));
        zone.ZoneShape.Bind(Shape.StrokeThicknessProperty, isSelectedO.Select(v => v ? 4d : 0));
        zone.ZoneShape.Bind(Visual.ZIndexProperty, isSelectedO.Select(v => v ? 100 : 1));
    }

    public static void SetZoneItem(Shape element, ZoneItem? value)
    {
        element.SetValue(ZoneItemProperty, value);
    }

    public static ZoneItem? GetZoneItem(Shape element)
    {
        return element.GetValue(ZoneItemProperty);
    }

    public UIZoneDefinition Zone { get; }

    public IBrush? ZoneBackground
    {
        get => _zoneBackground;
        // SetAndRaise notifies the bindings, which carry the new value to the shape's fill.
        set => SetAndRaise(ZoneBackgroundProperty, ref _zoneBackground, value);
    }

    public double ZoneOpacity
    {
        get => _zoneOpacity;
        set => SetAndRaise(ZoneOpacityProperty, ref _zoneOpacity, value);
    }
}
