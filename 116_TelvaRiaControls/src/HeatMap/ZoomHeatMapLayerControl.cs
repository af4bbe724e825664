/*
 * Keeps the zone markers of a zoomable heat map layer in step with the zoom rectangle. Each
 * container gets two things, whether it already exists when the items change or is prepared later.
 * One is a margin bound through a hexagon offset converter keyed on the host's shape. The other is
 * a subscription that copies its IsVisible onto the HeatMapZone it shows. After InitializeUI, each
 * throttled ZoomRect change dims cells that the rectangle only partly covers, and shows FGA for
 * fully covered cells once zoomed in far enough.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using DynamicData;
using Pelberia.Controls.Extensions;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using ReactiveUI;
using TelvaRia.Controls.HeatMap.Converters;

namespace TelvaRia.Controls.HeatMap;

public class ZoomHeatMapLayerControl : HeatMapLayerControl
{
    /// <summary>
    /// Holds the margin bindings and visibility subscriptions for the current item set, so
    /// disposing it detaches all of them at once.
    /// </summary>
    private CompositeDisposable _bindingSubscriptions;
    private readonly IValueConverter _markerOffsetConverter = new HexagonOffsetConverter();

    protected override void ItemsChanged(AvaloniaPropertyChangedEventArgs e)
    {
        base.ItemsChanged(e);

        // Drops the bindings made for the previous item collection before rebinding, so stale
        // containers stop updating their zones.
        _bindingSubscriptions?.Dispose();
        _bindingSubscriptions = new CompositeDisposable();

        ClearSelection(null);

        // Containers that already exist are bound here, later ones as they are prepared.
        foreach (ZoomHeatMapLayerItem container in GetRealizedContainers().OfType<ZoomHeatMapLayerItem>())
        {
            BindContainer(container);
        }
    }

    protected override void PrepareContainerForItemOverride(AvaloniaObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);

        if (element is ZoomHeatMapLayerItem container)
        {
            BindContainer(container);
        }
    }

    /// <summary>
    /// Gives the container the hexagon offset margin for the host's shape and the visibility
    /// mirror.
    /// </summary>
    private void BindContainer(ZoomHeatMapLayerItem container)
    {
        // PrepareContainerForItemOverride can run before any ItemsChanged has created the set, so
        // it is created on demand here.
        _bindingSubscriptions ??= new CompositeDisposable();

        var binding = new Binding
        {
            Converter = _markerOffsetConverter,
            ConverterParameter = Host.ShapeType
        };

        _bindingSubscriptions.Add(container.Bind(MarginProperty, binding));
        _bindingSubscriptions.Add(BindVisibility(container));
    }

    private IDisposable BindVisibility(ZoomHeatMapLayerItem heatMapLayerItem)
    {
        return heatMapLayerItem.GetObservable(IsVisibleProperty)
                                .Subscribe((isVisible) =>
                                {
                                    ((HeatMapZone)heatMapLayerItem.Content).IsZoneVisible = isVisible;
                                }
                                );
    }

    private void UpdateZoomRect(Rect zoomRect)
    {
        // FGA details need a scale strictly above 3, and even then they appear only on fully
        // contained cells.
        bool showFGA = ZoomPanState.Scale > 3;

        bool between(double value, double min, double max)
        {
            return value >= min && value <= max;
        }
        foreach (var item in GetRealizedContainers())
        {
            ZoomHeatMapLayerItem container = item as ZoomHeatMapLayerItem;

            HeatMapZone hexagon = item.DataContext as HeatMapZone;
            HeatMapPossitionGridCell cell = container.Cell;

            bool isInZoomedRect = false;
            bool isInPartialRect = false;

            // Deflating the cell by 1 on each side lets it overhang the zoom rectangle by up to 1
            // unit and still count as fully inside.
            if (zoomRect.Contains(cell.Rect.Deflate(1)))
            {
                isInZoomedRect = true;
            }
            else if(between(cell.Rect.X, zoomRect.X, zoomRect.Right) || between(cell.Rect.Right, zoomRect.X, zoomRect.Right))
            {
                // A cell counts as partly covered when one of its vertical edges lies in the
                // horizontal span and one of its horizontal edges lies in the vertical span. For
                // example, with zoom rect (0,0,100,100) and cell (90,90,20,20), the deflated cell
                // ends at 109 and is not contained, but X 90 and Y 90 fall within 0..100, so
                // opacity becomes 0.2.
                if(between(cell.Rect.Y, zoomRect.Y, zoomRect.Bottom) || between(cell.Rect.Bottom, zoomRect.Y, zoomRect.Bottom))
                {
                    isInPartialRect = true;
                }
            }

            hexagon.IsInHighlightRect = isInZoomedRect;

            if (isInZoomedRect)
            {
                container.Opacity = 1.0;
                container.FGAVisible = showFGA;
            }
            else
            {
                // Cells wholly outside the rectangle stay fully opaque, and only those straddling
                // its border are dimmed.
                if(isInPartialRect)
                    container.Opacity = 0.2;
                else
                    container.Opacity = 1.0;

                container.FGAVisible = false;
            }
        }     
    }

    public override void InitializeUI()
    {
        base.InitializeUI();
        ZoomPanState.WhenAnyValue(v => v.ZoomRect)
               .ThrottleOnUIBig()
               .Subscribe((v) =>
               {
                   UpdateZoomRect(v);
               });
    }

    protected override Control CreateContainerForItemOverride(object item, int index, object recycleKey)
    {
        return new ZoomHeatMapLayerItem();
    }

    private ZoomPanState ZoomPanState
    {
        get
        {
            // Host must implement IMGHeatMapHost, otherwise the cast yields null and this access
            // throws.
            return (Host as IMGHeatMapHost).ZoomPanState;
        }
    }

    protected override void OnIsVisibleChanged(bool oldValue, bool newValue)
    {
        base.OnIsVisibleChanged(oldValue, newValue);
        if (newValue)
        {
            // Force re-evaluation of the selection when this layer becomes visible
            InvalidateSelectionFromSelectionRects(force: true);
        }
    }
}
