/*
 * Item container for the zoomable heat map layer that adds one flag, FGAVisible, which the layer
 * control sets from the zoom scale and the zoom rectangle.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Pelberia.Controls.HeatMap.Contracts;
using Avalonia.Data;
using Avalonia.Media;
using Pelberia.Controls.Extensions;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System.Reactive;
using Avalonia.Layout;
using ReactiveUI;
using System.Reactive.Linq;
using DynamicData;

namespace TelvaRia.Controls.HeatMap;

/// <summary>
/// A control which is used as an item container for a heat map with zooming functionality
/// </summary>
public class ZoomHeatMapLayerItem : HeatMapLayerItem, IStyleable
{
    /// <summary>
    /// Reporting the base type as the style key makes styles and templates written for
    /// HeatMapLayerItem apply to this container too.
    /// </summary>
    Type IStyleable.StyleKey => typeof(HeatMapLayerItem);

    // define properties
    public static DirectProperty<ZoomHeatMapLayerItem, bool> FGAVisibleProperty =
        AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItem, bool>(
            nameof(FGAVisible),
            v => v.FGAVisible,
            (s, v) => s.FGAVisible = v,
            false,
            BindingMode.OneWay,
            false);

    private bool _fgaVisible;
    public bool FGAVisible
    {
        get => _fgaVisible;
        // SetAndRaise stores the value and raises a property change only when it differs from the
        // current one.
        set => SetAndRaise(FGAVisibleProperty, ref _fgaVisible, value);
    }
}
