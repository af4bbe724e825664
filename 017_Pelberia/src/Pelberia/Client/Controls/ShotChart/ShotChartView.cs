/*
 * Hosts the interactive shot chart: a court drawing, the shot points drawn over it, an optional
 * legend under the court, a top toolbar with up to three icons, and a drag-selection box.
 * LayoutChildren stacks toolbar, court and legend from top to bottom and lays the points on the
 * exact frame the court ends up with. Mouse events are converted into the shot-point frame, with
 * any quarter-turn rotation undone, and passed to the view model. The view model's zoning, point
 * and selection changes flow back through subscriptions that update the points view and repaint.
 * The child views must exist before the theme, rotation or icon settings are touched, because each
 * of those writes straight into them.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Svg.Skia;
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.Controls;
using Pelberia.Client.Controls.ShotChart.Utilities;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.ShotChart.Enums;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Controls.ShotChart;

public class ShotChartView : Pelberia.Client.Skia.Layout.Container, IMeasurable, IMouseInteractive
{
    /// <summary>
    /// Toolbar metrics in layout units. With any icon shown, the court starts 37 + 6 = 43 below the
    /// top and is inset 4 on the left, right and bottom. Icons sit 10 from the toolbar ends, with 6
    /// between them.
    /// </summary>
    private const float ToolbarHeight = 37f;
    private const float IconPadding = 10f;
    private const float IconGap = 6f;
    private const float CourtToolbarGap = 6f;
    private const float CourtEdgePadding = 4f;

    private CourtView _courtView;

    private CourtLegendView _courtLegendView;

    private ShotPointsView _shotPointsView;

    private DeleteIconView _deleteIconView;

    private ShowZonesIconView _showZonesIconView;

    private RotateIconView _rotateIconView;

    private Box _selectionRectView;

    /// <summary>
    /// Raw location of the current press, kept between MouseDown and MouseUp to draw the drag box
    /// and to report where the gesture began; null while no press is in progress.
    /// </summary>
    private SKPoint? _lastMouseDown;

    private int _courtRotationQuarters = 0;

    private ShotChartViewModel _viewModel;

    /// <summary>
    /// Holds the subscriptions to the current view model and is replaced on every view model
    /// assignment.
    /// </summary>
    private CompositeDisposable _subscriptions = new();

    private bool _showLegend = true;

    private ShotChartThemeBase _shotChartThemeBase = new ShotChartScreenTheme();

    /// <summary>
    /// Setting the theme pushes the same instance into every child view that draws with it, so all
    /// of those children must already exist when it is assigned.
    /// </summary>
    private ShotChartThemeBase ShotChartTheme
    {
        get => _shotChartThemeBase;
        set
        {
            _shotChartThemeBase = value;
            _courtView.ShotChartTheme = value;
            _deleteIconView.ShotChartTheme = value;
            _showZonesIconView.ShotChartTheme = value;
            _rotateIconView.ShotChartTheme = value;
            _courtLegendView.ShotChartTheme = value;
            _shotPointsView.ShotChartTheme = value;
        }
    }

    /// <summary>
    /// DefineViews has to run first, because SetPrintMode assigns the theme and the theme setter
    /// writes into the child views created there.
    /// </summary>
    public ShotChartView()
    {
        DefineViews();
        SetPrintMode(false);
    }

    private void DefineViews()
    {
        using (SuspendRendering())
        {
            ClearViews();

            _courtView = new CourtView();
            _courtView.ShowCourtTypeLabel = ShowCourtTypeLabel;
            AddView(_courtView);

            _shotPointsView = new();
            AddView(_shotPointsView);

            _deleteIconView = new DeleteIconView { Hidden = true };
            AddView(_deleteIconView);

            _showZonesIconView = new ShowZonesIconView { Hidden = true };
            AddView(_showZonesIconView);

            _rotateIconView = new RotateIconView { Hidden = true };
            AddView(_rotateIconView);

            _selectionRectView = new Box()
            {
                Border = new Stroke(0.5f, new ColorBrush(ShotChartTheme.RectangleSelectionColor))
            };
            AddView(_selectionRectView);

            // During construction _showLegend still holds its default of true, because the init
            // accessor runs after the constructor, so the legend view is always created.
            if (ShowLegend)
            {
                _courtLegendView = new CourtLegendView();
                AddView(_courtLegendView);
            }
        }
    }

    public override bool IsAttached => true;

    public SKSize DesiredSize => LayoutFrame.Size;

    public bool ShowDeleteIcon
    {
        get => !_deleteIconView.Hidden;
        set
        {
            if (ShowDeleteIcon == value) return;

            _deleteIconView.Hidden = !value;
            // The delete icon changes the toolbar row and so the court's top edge, which is why
            // this setter relayouts.
            RelayoutIconsIfPossible();
        }
    }

    public bool ShowZonesIcon
    {
        get => !_showZonesIconView.Hidden;
        set
        {
            if (ShowZonesIcon == value) return;

            _showZonesIconView.Hidden = !value;
            RelayoutIconsIfPossible();
        }
    }

    public bool ShowRotateIcon
    {
        get => !_rotateIconView.Hidden;
        set
        {
            if (ShowRotateIcon == value) return;

            _rotateIconView.Hidden = !value;
            RelayoutIconsIfPossible();
        }
    }

    public bool ShowCourtTypeLabel
    {
        get => _courtView.ShowCourtTypeLabel;
        set => _courtView.ShowCourtTypeLabel = value;
    }

    public bool ShowZonesLabels
    {
        get => _courtView.ShowZonesLabels;
        set => _courtView.ShowZonesLabels = value;
    }

    public bool ShowLegend
    {
        get => _showLegend;
        // A false init value only hides the legend; GetCourtLegendHeight then reserves no space
        // for it.
        init
        {
            _showLegend = value;
            _courtLegendView.Hidden = !value;
        }
    }

    public int CourtRotationQuarters
    {
        get => _courtRotationQuarters;
        set
        {
            if (_courtRotationQuarters != value)
            {
                // The comparison above uses the raw value, but the stored value is normalized into
                // 0..3: -1 becomes ((-1 % 4) + 4) % 4 = 3, and 5 becomes 1.
                _courtRotationQuarters = ((value % 4) + 4) % 4;
                _courtView.CourtRotationQuarters = _courtRotationQuarters;
                _shotPointsView.CourtRotationQuarters = _courtRotationQuarters;
                InvalidateLayout();
            }
        }
    }

    /// <summary>
    /// Anchors the absolute frame at (0, 0) with the laid-out size, whatever position LayoutFrame
    /// has. Mouse locations are compared against the icons' absolute frames in this same space.
    /// </summary>
    protected override SKRect GetAbsoluteFrame()
    {
        var size = LayoutFrame.Size;
        return SKRect.Create(SKPoint.Empty, size);
    }

    public void SetPrintMode(bool value)
    {
        ShotChartTheme = value ? new ShotChartPrintTheme() : new ShotChartScreenTheme();
    }

    /// <summary>
    /// Visibility is checked first, so a hidden icon never reports hover even if its flag is still
    /// set.
    /// </summary>
    public bool IsDeleteIconHovered => ShowDeleteIcon && (_deleteIconView?.IsHovered ?? false);
    public bool IsShowZonesIconHovered => ShowZonesIcon && (_showZonesIconView?.IsHovered ?? false);
    public bool IsRotateIconHovered => ShowRotateIcon && (_rotateIconView?.IsHovered ?? false);

    public ShotChartViewModel ViewModel
    {
        get => _viewModel;
        set
        {
            // Reassigning the same instance keeps the current subscriptions; any other value
            // rewires everything through Initialize.
            if (_viewModel == value)
            {
                return;
            }

            _viewModel = value;
            Initialize();
        }
    }

    private void Initialize()
    {
        // The legend view is written without a null check; it is created at construction and
        // ShowLegend only hides it.
        _courtLegendView.CourtInfoViewModel = _viewModel.CourtInfo;
        _courtView.CourtInfoViewModel = _viewModel.CourtInfo;

        // Each assignment disposes the previous view model's subscriptions before adding new ones.
        _subscriptions.Dispose();
        _subscriptions = new CompositeDisposable();

        // ReactiveUI's WhenAnyValue emits the current values when subscribed, so the points view
        // syncs with the new model at once. Points are hidden while a zoning is active unless
        // ForceShowPoints is set: Zones11 with false hides them, and None always shows them.
        _subscriptions.Add(_viewModel
            .WhenAnyValue(x => x.Zoning, x => x.ForceShowPoints)
            .Subscribe(t =>
            {
                _shotPointsView.Hidden = t.Item1 != ShotChartZoning.None && !t.Item2;
                Invalidate();
            }));

        _subscriptions.Add(_viewModel
            .WhenAnyValue(x => x.ShotPoints)
            .Subscribe(x =>
            {
                _shotPointsView.ShotPoints = _viewModel.ShotPoints;
                Invalidate();
            }));

        _subscriptions.Add(_viewModel
            .WhenAnyValue(x => x.SelectedPoints)
            .Subscribe(sel =>
            {
                // The selection is copied into a new HashSet, and null counts as no selection.
                _shotPointsView.SelectedPoints = new HashSet<Guid>(sel ?? Array.Empty<Guid>());
                Invalidate();
            }));
    }

    protected override void LayoutChildren(SKRect available)
    {
        // Example with icons shown, legend on, shot radius 5 and available (0, 0, 400, 500): the
        // court gets (4, 43, 396, 466), because the legend takes 30 and the bottom inset takes 4.
        // Without icons the court would get (0, 0, 400, 470).
        var courtLegendHeight = GetCourtLegendHeight(available);
        var hasToolbarIcons = HasToolbarIcons();
        var toolbarHeight = hasToolbarIcons ? ToolbarHeight : 0f;
        var courtHorizontalInset = hasToolbarIcons ? CourtEdgePadding : 0f;
        // Only icon rows reserve vertical space.
        var courtTop = available.Top + toolbarHeight + (hasToolbarIcons ? CourtToolbarGap : 0f);

        // Fit the court into the widget bounds while reserving the legend height at the bottom.
        var courtRect = new SKRect(
            available.Left + courtHorizontalInset,
            courtTop,
            available.Right - courtHorizontalInset,
            available.Bottom - courtLegendHeight - courtHorizontalInset);
        // Rotation is pushed again before layout, so the court and points views lay out with the
        // same quarter count as this view.
        _courtView.CourtRotationQuarters = this.CourtRotationQuarters;
        _courtView.Layout(courtRect);

        // The points and the legend follow the frame the court actually took rather than
        // courtRect, so the points line up with the drawing and the legend sits directly under it.
        var courtLayoutRect = _courtView.LayoutFrame;
        _shotPointsView.CourtRotationQuarters = this.CourtRotationQuarters;
        _shotPointsView.Layout(courtLayoutRect);

        _courtLegendView?.Layout(new SKRect(courtLayoutRect.Left, courtLayoutRect.Bottom, courtLayoutRect.Right, courtLayoutRect.Bottom + courtLegendHeight));

        if (hasToolbarIcons)
        {
            LayoutToolbarIcons(new SKRect(available.Left, available.Top, available.Right, available.Top + toolbarHeight));
        }
    }

    /// <summary>
    /// Lays out again at once with the current frame when that frame has area; before the first
    /// real layout it only marks the layout dirty.
    /// </summary>
    private void RelayoutIconsIfPossible()
    {
        if (LayoutFrame.Width > 0 && LayoutFrame.Height > 0)
        {
            Layout(LayoutFrame);
            return;
        }

        InvalidateLayout();
    }

    private bool HasToolbarIcons() => ShowDeleteIcon || ShowZonesIcon || ShowRotateIcon;

    /// <summary>
    /// Example: a 37-high toolbar whose tallest icon is 24 gives iconTop = top + 6.5. The zones
    /// icon starts 10 from the left. The rotate icon starts 6 past the zones icon's right edge, or
    /// at 10 when zones is hidden. The delete icon is pinned 10 from the right.
    /// </summary>
    private void LayoutToolbarIcons(in SKRect toolbarRect)
    {
        var iconHeight = Math.Max(_showZonesIconView.IconSize.Height,
            Math.Max(_rotateIconView.IconSize.Height, _deleteIconView.IconSize.Height));
        var iconTop = toolbarRect.Top + (toolbarRect.Height - iconHeight) / 2f;
        var left = toolbarRect.Left + IconPadding;

        if (ShowZonesIcon)
        {
            _showZonesIconView.ExplicitLayoutBounds = CreateToolbarIconBounds(
                left,
                iconTop,
                iconHeight,
                _showZonesIconView.IconSize.Width);
            _showZonesIconView.Layout(toolbarRect);
            // Uses the frame the icon actually got from Layout, not the requested bounds, to place
            // the next icon.
            left = _showZonesIconView.AbsoluteFrame.Right + IconGap;
        }
        else
        {
            _showZonesIconView.ExplicitLayoutBounds = null;
        }

        if (ShowRotateIcon)
        {
            _rotateIconView.ExplicitLayoutBounds = CreateToolbarIconBounds(
                left,
                iconTop,
                iconHeight,
                _rotateIconView.IconSize.Width);
            _rotateIconView.Layout(toolbarRect);
        }
        else
        {
            _rotateIconView.ExplicitLayoutBounds = null;
        }

        // The delete icon's bounds are set and laid out even while it is hidden; whether it shows
        // depends only on Hidden.
        var deleteLeft = toolbarRect.Right - IconPadding - _deleteIconView.IconSize.Width;
        _deleteIconView.ExplicitLayoutBounds = CreateToolbarIconBounds(
            deleteLeft,
            iconTop,
            iconHeight,
            _deleteIconView.IconSize.Width);
        _deleteIconView.Layout(toolbarRect);
    }

    private static SKRect CreateToolbarIconBounds(float left, float top, float height, float width) =>
        new(left, top, left + width, top + height);

    private float GetCourtLegendHeight(in SKRect available)
    {
        if (!ShowLegend)
        {
            return 0;
        }

        // The legend is six shot-point radii tall for the available size, so radius 5 gives 30.
        var radius = ShotChartTheme.GetShotPointRadius(available.Width, available.Height);
        return radius * 6f;
    }

    /// <summary>
    /// Sends the press to the view model in shot-point coordinates along with the platform
    /// command-key state, hides any old drag box, and keeps the raw location for drag tracking.
    /// </summary>
    public override void MouseDown(MouseEventData eventData)
    {
        var relative = GetShotPointRelativeLocation(eventData.Location);
        _viewModel.OnMouseDown(relative, eventData.ModifierKeys.HasPlatformCmd());

        _selectionRectView.Hidden = true;
        _lastMouseDown = eventData.Location;
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        _lastMouseDown = null;
        _selectionRectView.Hidden = true;
        _viewModel.OnMouseLeave();

        Invalidate();
    }

    public override void MouseUp(MouseEventData eventData)
    {
        // The second click of a double-click only clears the drag state; the view model learns of
        // it through MouseDoubleClick, not OnMouseUp.
        if (eventData.ClickCount >= 2)
        {
            _lastMouseDown = null;
            _selectionRectView.Hidden = true;
            return;
        }

        if (_lastMouseDown != null)
        {
            var relativeDown = GetShotPointRelativeLocation(_lastMouseDown.Value);
            var relativeUp = GetShotPointRelativeLocation(eventData.Location);
            _viewModel.OnMouseUp(relativeDown, relativeUp, eventData.ModifierKeys.HasPlatformCmd());
        }

        _lastMouseDown = null;
        _selectionRectView.Hidden = true;
    }

    public override void MouseDoubleClick(MouseEventData eventData)
    {
        var relative = GetShotPointRelativeLocation(eventData.Location);
        _viewModel.OnMouseDoubleClick(relative);
    }

    public override void MouseMove(MouseEventData eventData)
    {

        var relative = GetShotPointRelativeLocation(eventData.Location);
        _viewModel.OnMouseMove(relative);

        // The drag box is drawn only while a press is held in MultiSelect mode with zoning
        // disabled. It runs in raw view coordinates from the press point to the current location
        // and is grown by 0.5 on each side.
        if (_lastMouseDown != null && ViewModel.Mode == ShotChartMode.MultiSelect && !ViewModel.IsZoningEnabled)
        {
            var rect = SKRect.Create(_lastMouseDown.Value, new SKSize(eventData.Location - _lastMouseDown.Value));
            rect.Inflate(0.5f, 0.5f);

            _selectionRectView.Hidden = false;
            _selectionRectView.Layout(rect);

            InvalidateLayout();
        }

        UpdateIconHoverState(eventData.Location);
    }

    private void UpdateIconHoverState(SKPoint location)
    {
        if (_deleteIconView != null)
        {
            _deleteIconView.IsHovered = ShowDeleteIcon && _deleteIconView.AbsoluteFrame.Contains(location);
        }

        if (_showZonesIconView != null)
        {
            _showZonesIconView.IsHovered = ShowZonesIcon && _showZonesIconView.AbsoluteFrame.Contains(location);
        }

        if (_rotateIconView != null)
        {
            _rotateIconView.IsHovered = ShowRotateIcon && _rotateIconView.AbsoluteFrame.Contains(location);
        }

        Invalidate();
    }

    /// <summary>
    /// Undoes the court's quarter turns around the center of the points frame, then expresses the
    /// point relative to that frame; with no rotation the location is used as is.
    /// </summary>
    public ShotLocation TranslateToRelative(SKPoint location)
    {
        var frame = _shotPointsView.AbsoluteFrame;
        var point = CourtRotationQuarters == 0 ? location :
            CourtRotationHelper.InverseRotateAroundCenter(location, frame, CourtRotationQuarters);
        return point.TranslateToRelative(frame);
    }

    /// <summary>
    /// Uses the same inverse rotation as TranslateToRelative but returns an SKPoint from
    /// SkiaUtils.AbsoluteTo; every mouse handler passes this form to the view model.
    /// </summary>
    private SKPoint GetShotPointRelativeLocation(SKPoint location)
    {
        var frame = _shotPointsView.AbsoluteFrame;
        var point = CourtRotationQuarters == 0 ? location :
            CourtRotationHelper.InverseRotateAroundCenter(location, frame, CourtRotationQuarters);
        return Pelberia.Client.Skia.Helpers.SkiaUtils.AbsoluteTo(point, frame);
    }
}
