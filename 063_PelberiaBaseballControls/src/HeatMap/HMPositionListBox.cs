/*
 * Adds a heat-map grid to a position list box, and pushes the control's pixel size into that
 * grid's input settings whenever the size changes. Each template application wraps the
 * ZonesLayerControl children of the template's backgroundOverlay panel, together with the current
 * HMGrid, as UIZoneLayer entries in ZoneGroups. ActiveZoneGroup then decides which of those layers
 * is visible. Item containers get their selection bound two-way to each item's IsSelected.
 */
using System.Linq;

using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;

using Pelberia.Baseball.Controls.HeatMap;
using Pelberia.Controls;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Controls.HeatMap;

public class HMPositionListBox : PositionListBox
{
  private HMGrid _hmGrid;
  public static readonly DirectProperty<HMPositionListBox, HMGrid> HMGridProperty =
    AvaloniaProperty.RegisterDirect<HMPositionListBox, HMGrid>(
      "HMGrid", c => c.HMGrid, (c, v) => c.HMGrid = v);
  public HMGrid HMGrid
  {
    get => _hmGrid;
    set => SetAndRaise(HMGridProperty, ref _hmGrid, value);
  }

  private bool _showPositionGridProperty;
  public static readonly DirectProperty<HMPositionListBox, bool> ShowPositionGridProperty =
    AvaloniaProperty.RegisterDirect<HMPositionListBox, bool>(
      "ShowPositionGrid", c => c.ShowPositionGrid, (c, v) => c.ShowPositionGrid = v, false);
  public bool ShowPositionGrid
  {
    get => _showPositionGridProperty;
    set => SetAndRaise(ShowPositionGridProperty, ref _showPositionGridProperty, value);
  }

  public static readonly DirectProperty<HMPositionListBox, AvaloniaList<UIZoneLayer>> ZoneGroupsProperty =
    AvaloniaProperty.RegisterDirect<HMPositionListBox, AvaloniaList<UIZoneLayer>>(
       "ZoneGroups", c => c.ZoneGroups);
  public AvaloniaList<UIZoneLayer> ZoneGroups { get; } = new();

  private UIZoneLayer _activeZoneGroup;
  public static readonly DirectProperty<HMPositionListBox, UIZoneLayer> ActiveZoneGroupProperty =
    AvaloniaProperty.RegisterDirect<HMPositionListBox, UIZoneLayer>(
      "ActiveZoneGroup", c => c.ActiveZoneGroup, (c, v) => c.ActiveZoneGroup = v);
  public UIZoneLayer ActiveZoneGroup
  {
    get => _activeZoneGroup;
    set
    {
      if (SetAndRaise(ActiveZoneGroupProperty, ref _activeZoneGroup, value))
      {
        OnActiveZoneGroupChanged();
      }
    }
  }

  /// <summary>
  /// Only the layer of the active group stays visible; with a null ActiveZoneGroup, or one that is
  /// not in ZoneGroups, every layer is hidden.
  /// </summary>
  private void OnActiveZoneGroupChanged()
  {
    var activeGroup = ActiveZoneGroup;

    foreach (var group in ZoneGroups)
    {
      group.ZonesLayer.IsVisible = group == activeGroup;
    }
  }

  static HMPositionListBox()
  {
    // Shared by Width, Height and Bounds changes. It does nothing until HMGrid is set or while
    // either dimension is zero, and replaces the settings only when the size differs. Example:
    // Bounds of 400 by 300 over stored bounds of 0 by 0 gives a rectangle at 0,0 of 400 by 300, so
    // the control's offset in its parent is dropped.
    void OnSizeChanged(HMPositionListBox sender, AvaloniaPropertyChangedEventArgs _)
    {
      if (sender.HMGrid is { } hmGrid)
      {
        var boundsInPixels = new Rect(0, 0, sender.Bounds.Width, sender.Bounds.Height);

        if (boundsInPixels.Width > 0 && boundsInPixels.Height > 0)
        {
          if (hmGrid.InputSettings.BoundsInPixels.Width != boundsInPixels.Width ||
            hmGrid.InputSettings.BoundsInPixels.Height != boundsInPixels.Height)
          {
            hmGrid.InputSettings = hmGrid.InputSettings.WithBoundsInPixels(boundsInPixels);
          }
        }
      }
    }

    WidthProperty.Changed.AddClassHandler<HMPositionListBox>(OnSizeChanged);
    HeightProperty.Changed.AddClassHandler<HMPositionListBox>(OnSizeChanged);
    BoundsProperty.Changed.AddClassHandler<HMPositionListBox>(OnSizeChanged);
  }

  private readonly IBinding _isSelectedBinding;
  protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
  {
    base.OnApplyTemplate(e);

    const string backgroundOverlayName = "backgroundOverlay";

    var backgroundOverlay = e.NameScope.Get<Panel>(backgroundOverlayName);

    // Forces the children's templates now, ahead of layout, so the layers wrapped below are
    // already templated.
    foreach (var panel in backgroundOverlay.Children)
    {
      panel.ApplyTemplate();
    }

    // Layers are rebuilt on each template application; HMGrid is captured as it is now, so it should
    // be set beforehand.
    ZoneGroups.Clear();
    ZoneGroups.AddRange(
      backgroundOverlay.Children.OfType<ZonesLayerControl>().Select(
        v => new UIZoneLayer(v, HMGrid)));

    // The setter reacts only to a changed value, so visibility is applied here to the freshly
    // built layers.
    OnActiveZoneGroupChanged();
  }

  public HMPositionListBox()
  {
    // One binding instance serves every container; its path resolves against each container's data
    // context.
    _isSelectedBinding = new Binding("IsSelected") { Mode = BindingMode.TwoWay };
  }

  protected override void PrepareContainerOverride(PositionListBoxItem container, object item)
  {
    base.PrepareContainerOverride(container, item);

    container.Bind(ListBoxItem.IsSelectedProperty, _isSelectedBinding);
  }
}
