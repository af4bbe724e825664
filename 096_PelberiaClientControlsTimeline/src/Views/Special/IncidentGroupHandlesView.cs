/*
 * Draws group incidents as coloured vertical handles and handles mouse and drag input on them.
 * Each handle is a strip with a flag-shaped header and a title, running from a top supplied by the
 * content band down to this view's bottom. The incident views come from a provider delegate that
 * is called again on every query and filtered to group incidents, and visibility, frame, drawing
 * and hit testing are all derived from that list. Presses go to the selection manager,
 * double-clicks set the activated incident, and a handle drag draws a translucent shadow handle at
 * the drop target's edge while drop and leave are forwarded to the content band.
 */
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.Timeline.Views.Special;

internal partial class IncidentGroupHandlesView : View, IHScrollable, IVScrollable, IHitTestable, IMouseInteractive, IClickable, IViewWithContextMenu, IOperationProvider, IDragInteractive
{
    /// <summary>
    /// Header width is how far the flag reaches past the right side of the vertical line, which is
    /// VerticalLineWidth wide.
    /// </summary>
    private const float HeaderWidth = 7f;
    private const float HeaderHeight = 7f;
    private const float LabelOffsetX = 4f;
    private const float LabelTextSize = 8f;
    private const float VerticalLineWidth = 2f;
    /// <summary>
    /// Passed to the content band's GetGroupHandleTop, which returns the y where every handle
    /// starts.
    /// </summary>
    private const float TopOffset = 16f;
    private static readonly SKSize InflatedHitArea = new SKSize(HeaderWidth, 0);

    /// <summary>
    /// Invoked on each query rather than cached, so handles follow the current incident views; a
    /// null result is treated as no incidents.
    /// </summary>
    private readonly Func<IEnumerable<IncidentView>?> _incidentViewsProvider;
    private readonly ContentBand _contentBand;
    private readonly SelectionManager _selectionManager;
    private readonly INativeHost _nativeHost;

    /// <summary>
    /// Drawn lightened or darkened; MouseLeave keeps it while a press is held or the incident is
    /// selected.
    /// </summary>
    private IncidentView? _hoveredIncident;
    /// <summary>
    /// Set only by a press on a handle, and it gates whether MouseUp is forwarded to the selection
    /// manager.
    /// </summary>
    private bool _isMouseDownOnHandle;
    /// <summary>
    /// Set by CanInitiateDrag; while true, the drag area above the content band also counts as a
    /// hit and the shadow handle is drawn.
    /// </summary>
    private bool _isDraggingHandle;
    private IncidentView? _draggedIncident;
    /// <summary>
    /// X of the shadow handle, set in DragOver from the drop target's left or right edge.
    /// </summary>
    private float? _dragHandleShadowX;
    private MouseEventData? _mouseDownData;

    protected BaseTimelineViewModel DataContext { get; }

    public IncidentGroupHandlesView(
        Func<IEnumerable<IncidentView>?> incidentViewsProvider,
        BaseTimelineViewModel dataContext,
        ContentBand contentBand,
        SelectionManager selectionManager,
        INativeHost nativeHost)
    {
        _incidentViewsProvider = incidentViewsProvider;
        DataContext = dataContext;
        _contentBand = contentBand;
        _selectionManager = selectionManager;
        _nativeHost = nativeHost;

        // Both subscriptions are removed in Dispose.
        DataContext.RowCollapsedOrHiddenChanged += OnRowCollapsedOrHiddenChanged;
        _contentBand.RowsChanged += OnRowsChanged;
    }

    /// <summary>
    /// Recomputed on every access from the provider, so the view hides as soon as no group incident
    /// remains.
    /// </summary>
    public override bool Hidden => !GetGroupIncidentViews().Any();

    protected override SKRect GetAbsoluteFrame()
    {
        SKRect absoluteFrame = base.GetAbsoluteFrame();

        // With no group incident there is nothing to draw, so the frame collapses to empty.
        if (GetTopmostGroupIncidentView() is null)
            return SKRect.Empty;

        // The frame keeps its horizontal extent but is stretched vertically from the handle top to
        // the bottom of the visible rows; if the rows end above the handle top (say top 120,
        // bottom 100) the height is clamped to 0.
        float top = GetHandleTop();
        float bottom = _contentBand.GetVisibleRowsBottom();

        return SKRect.Create(
            absoluteFrame.Left,
            top,
            absoluteFrame.Width,
            Math.Max(0, bottom - top));
    }

    public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
    {
        if (Hidden || canvas.QuickReject(AbsoluteFrame))
            return;

        // Handles must not paint left of the content area; if the whole frame lies left of that
        // edge, nothing is drawn.
        float contentClipLeft = GetContentClipLeft();
        if (AbsoluteFrame.Right <= contentClipLeft)
            return;

        bool isClipped = AbsoluteFrame.Left < contentClipLeft;

        // Clip off the part left of the edge: with frame left 10, width 50 and clip left 30, the
        // clip runs from 30 with width 30, so its right edge stays at 60.
        if (isClipped)
        {
            canvas.Save();
            canvas.ClipRect(
                SKRect.Create(
                    contentClipLeft,
                    AbsoluteFrame.Top,
                    AbsoluteFrame.Width - (contentClipLeft - AbsoluteFrame.Left),
                    AbsoluteFrame.Height),
                SKClipOperation.Intersect,
                antialias: false);
        }

        base.Render(canvas, info, layerType);

        // Restore only when Save was called, so the canvas save stack stays balanced.
        if (isClipped)
            canvas.Restore();
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (Hidden)
            return;

        // Handles are drawn in ascending ZIndex order, so the highest is painted last, on top.
        // Hit testing checks descending order, so the first handle found under the pointer is the
        // one hit.
        var incidentViews = GetGroupIncidentViews()
            .OrderBy(static v => v.ZIndex)
            .ToArray();

        if (incidentViews.Length == 0)
            return;

        foreach (var incidentView in incidentViews)
            DrawHandle(canvas, incidentView);

        // The shadow is drawn last with alpha 120 so it sits over the real handles during a handle
        // drag.
        if (_isDraggingHandle && _draggedIncident is not null && _dragHandleShadowX.HasValue)
            DrawHandle(canvas, _draggedIncident, _dragHandleShadowX.Value, opacity: 120);
    }

    public bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        partHit = ShapePartHit.None;

        // A hit is any handle's rect, or, during a handle drag, anywhere in the drag strip above
        // the content band.
        bool hitHandle =
            GetGroupIncidentViews()
                .OrderByDescending(static v => v.ZIndex)
                .Any(incidentView => HitHandle(incidentView, location))
            || (_isDraggingHandle && HitHandleDragArea(location));

        if (hitHandle)
        {
            partHit = ShapePartHit.Inside;
            return true;
        }

        return false;
    }

    public object? GetDataItemHit(MouseEventData mouseData)
    {
        // Returns the data of the topmost handle under the pointer, or null when the pointer is
        // over no handle.
        if (!TryGetGroupHandleHit(mouseData.Location, out var incidentView))
            return null;

        return incidentView.Data;
    }

    /// <summary>
    /// The offset is unused; the frame is rebuilt from the incident views' positions, which already
    /// reflect the scroll.
    /// </summary>
    public void ScrollHorizontallyByOffset(double offset)
    {
        ResetAbsoluteFrame();
        Invalidate();
    }

    public void ScrollVerticallyByOffset(double offset)
    {
        ResetAbsoluteFrame();
        Invalidate();
    }

    private void OnRowCollapsedOrHiddenChanged(RowCollapsedOrHiddenChangedEventArgs args)
    {
        ResetAbsoluteFrame();
        Invalidate();
    }

    private void OnRowsChanged()
    {
        ResetAbsoluteFrame();
        Invalidate();
    }

    public override void MouseMove(MouseEventData eventData)
    {
        // No tooltip while any drag is in progress.
        if (eventData.IsDragging || _isDraggingHandle)
        {
            _nativeHost.SetToolTip(this, null);
            return;
        }

        // Moving off every handle runs the same clean-up as leaving the view.
        if (!TryGetGroupHandleHit(eventData.Location, out var incidentView))
        {
            MouseLeave(eventData);
            return;
        }

        if (!ReferenceEquals(_hoveredIncident, incidentView))
        {
            _hoveredIncident = incidentView;
            Invalidate();
        }

        _nativeHost.SetToolTip(this, incidentView.Tooltip);
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        // Hover survives while the button is held on a handle or the hovered incident is selected,
        // so its handle keeps its look.
        if (!_isMouseDownOnHandle && _hoveredIncident?.Data.IsSelected != true)
            _hoveredIncident = null;

        _isMouseDownOnHandle = false;
        _nativeHost.SetToolTip(this, null);
        Invalidate();
    }

    public override void MouseDown(MouseEventData eventData)
    {
        if (!TryGetGroupHandleHit(eventData.Location, out var incidentView))
            return;

        if (!ReferenceEquals(_hoveredIncident, incidentView))
        {
            _hoveredIncident = incidentView;
            Invalidate();
        }

        _isMouseDownOnHandle = true;
        // The stored press data goes into the selection state and is cleared on MouseUp.
        _mouseDownData = eventData.Clone();

        var selectionState = new SelectionState(this, incidentView.Data, _mouseDownData);
        _selectionManager.MouseDown(selectionState);
    }

    public override void MouseUp(MouseEventData eventData)
    {
        // Selection completes only when the press began on a handle and the release is also over
        // one; the press and drag state is cleared in every case.
        if (_isMouseDownOnHandle && TryGetGroupHandleHit(eventData.Location, out _))
            _selectionManager.MouseUp();

        _isMouseDownOnHandle = false;
        ResetHandleDragState();
        _mouseDownData = null;
    }

    public override void MouseDoubleClick(MouseEventData eventData)
    {
        if (!TryGetGroupHandleHit(eventData.Location, out var incidentView))
            return;

        // Double-clicking a handle makes its incident the view model's activated incident.
        DataContext.ActivatedIncident = incidentView.Data;
        Invalidate();
    }

    public void Click(MouseEventData location)
    {
    }

    public bool CanOperate(MouseEventData eventData)
    {
        // Operations are offered only where a handle is under the pointer.
        return TryGetGroupHandleHit(eventData.Location, out _);
    }

    public IOperation? GetOperation(MouseEventData eventData)
    {
        return null;
    }

    public bool CanInitiateDrag(DragEventData args)
    {
        if (!TryGetGroupHandleHit(args.Location, out var incidentView))
            return false;

        // A handle can be dragged if its incident is selected or allows dragging while unselected;
        // the flag and dragged incident are set together here.
        _isDraggingHandle = incidentView.Data.IsSelected || incidentView.Data.CanInitiateDragWhenUnselected;
        _draggedIncident = _isDraggingHandle ? incidentView : null;

        return _isDraggingHandle;
    }

    public void DragEnter(DragEventData args)
    {
    }

    public DropData? DragOver(DragEventData mouseData)
    {
        // The target is the handle under the pointer, or, during a handle drag in the drag strip,
        // an incident chosen by its horizontal position; with no target the call returns null.
        if (!TryGetIncidentDropHit(mouseData.Location, out var incidentView))
            return null;

        var dropPosition = GetDropPosition(mouseData.Location, incidentView);
        _dragHandleShadowX = GetDropHandleX(incidentView, dropPosition);
        // The cast yields null for other drag data; originator info is shown only when the drag
        // did not start from a handle here.
        _contentBand.SetIncidentDropFeedback(
            mouseData as TimelineDragEventData,
            incidentView,
            showOriginatorInfo: !_isDraggingHandle);
        Invalidate();

        return new TimelineDropData(dropPosition, false, incidentView.Data);
    }

    public void Drop(DragEventData mouseData)
    {
        // Drag state is cleared before the drop is forwarded, so the shadow disappears on the next
        // draw.
        ResetHandleDragState();
        _contentBand.Drop(mouseData);
        Invalidate();
    }

    public void DragLeave()
    {
        ResetHandleDragState();
        _contentBand.DragLeave();
        Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DataContext.RowCollapsedOrHiddenChanged -= OnRowCollapsedOrHiddenChanged;
            _contentBand.RowsChanged -= OnRowsChanged;
        }

        base.Dispose(disposing);
    }

    private IEnumerable<IncidentView> GetGroupIncidentViews()
    {
        // Skips null views and views with null data, keeping only those whose data is a group.
        return _incidentViewsProvider()?.Where(v => v?.Data?.IsGroup == true) ?? Array.Empty<IncidentView>();
    }

    private IncidentView? GetTopmostGroupIncidentView()
    {
        // Topmost means smallest top, with the smallest left breaking ties.
        return GetGroupIncidentViews()
            .OrderBy(static v => v.AbsoluteFrame.Top)
            .ThenBy(static v => v.AbsoluteFrame.Left)
            .FirstOrDefault();
    }

    private float GetContentClipLeft()
    {
        var topmostIncidentView = GetTopmostGroupIncidentView();
        // Parent's left plus the view's layout left plus 1; the lifted nullable arithmetic gives
        // null when there is no group view or it has no parent, and the fallback is this view's
        // own layout left plus 1.
        float? parentContentClipLeft = topmostIncidentView?.Parent?.AbsoluteFrame.Left + topmostIncidentView?.LayoutFrame.Left + 1;

        return parentContentClipLeft ?? LayoutFrame.Left + 1;
    }

    private void DrawHandle(SKCanvas canvas, IncidentView incidentView)
    {
        // Normal handles sit at the incident's left edge at full opacity.
        DrawHandle(canvas, incidentView, incidentView?.AbsoluteFrame.Left, opacity: 255);
    }

    private void DrawHandle(SKCanvas canvas, IncidentView incidentView, float? handleX, byte opacity)
    {
        // The type pattern also rejects a null view or null data.
        if (incidentView?.Data is not IncidentViewModel incident)
            return;

        var incidentFrame = incidentView.AbsoluteFrame;

        if (incidentFrame.IsEmpty || !handleX.HasValue)
            return;

        var handleColor = GetHandleColor(incident).WithAlpha(opacity);

        // Only opaque handles of unselected hovered incidents are highlighted; white is darkened
        // because lightening it would leave it unchanged.
        if (opacity == 255 && !incident.IsSelected && ReferenceEquals(_hoveredIncident, incidentView))
        {
            handleColor = handleColor == SKColors.White
                ? handleColor.Darken(40)
                : handleColor.Lighten(40);
        }

        // With handleX 100 the line spans 100 to 102, the header reaches 109 and runs down 7 px,
        // and the arrow meets the line at 102, 11 px below the top.
        float verticalLineTop = GetHandleTop();
        float verticalLineBottom = AbsoluteFrame.Bottom;
        float verticalLineLeft = handleX.Value;
        float verticalLineRight = handleX.Value + VerticalLineWidth;
        float handleRight = verticalLineRight + HeaderWidth;
        float headerHeightCenter = verticalLineTop + HeaderHeight;
        float headerHeightBottom = headerHeightCenter + 4f; // To obtain the level of the header "arrow", 4px is pure experimentation

        using var path = new SKPath();
        path.MoveTo(verticalLineLeft, verticalLineTop);
        path.LineTo(handleRight, verticalLineTop);
        path.LineTo(handleRight, headerHeightCenter);
        path.LineTo(verticalLineRight, headerHeightBottom);
        path.LineTo(verticalLineRight, verticalLineBottom);
        path.LineTo(verticalLineLeft, verticalLineBottom);
        path.Close();

        using var paint = new SKPaint
        {
            Color = handleColor,
            Style = SKPaintStyle.Fill,
            // We need the anti aliasing to guarantee than the mitter edge is correctly linked to the vertical edge (and not half-pixel off)
            // We may find better approaches, this is the simplest to achieve that
            IsAntialias = true
        };

        canvas.DrawPath(path, paint);

        // The title starts 4 px right of the flag and shares the handle's opacity, so the shadow's
        // title is faint too.
        DrawLabel(
            canvas,
            incident,
            left: handleRight + LabelOffsetX,
            top: verticalLineTop,
            opacity);
    }

    private static void DrawLabel(SKCanvas canvas, IncidentViewModel incident, float left, float top, byte opacity)
    {
        string label = incident.ClipTitle;

        if (string.IsNullOrEmpty(label))
            return;

        using var paint = new SKPaint
        {
            Color = Styles.TimelineStyles.IncidentTitleLightForeground.FillColor.WithAlpha(opacity),
            IsAntialias = true,
            TextSize = LabelTextSize,
            Typeface = Styles.TimelineStyles.MainTypeface
        };

        // DrawText's y is the baseline, so adding the text size puts the label just below the
        // handle top.
        canvas.DrawText(label, left, top + LabelTextSize, paint);
    }

    /// <summary>
    /// Drag strip spans this view's width, from the parent's top (or the handle top with no parent)
    /// down to the top of the content band.
    /// </summary>
    private bool HitHandleDragArea(SKPoint location)
    {
        var parentAbsoluteFrame = Parent?.AbsoluteFrame;
        float parentTop = parentAbsoluteFrame?.Top ?? GetHandleTop();

        return new SKRect(
            AbsoluteFrame.Left,
            parentTop,
            AbsoluteFrame.Right,
            _contentBand.AbsoluteFrame.Top)
            .Contains(location);
    }

    private bool HitHandle(IncidentView incidentView, SKPoint location) =>
        GetHandleHitRect(incidentView).Contains(location);

    /// <summary>
    /// With incident left 100 the hit rect covers x 100 to 109 (line plus header), from the handle
    /// top to this view's bottom.
    /// </summary>
    private SKRect GetHandleHitRect(IncidentView incidentView)
    {
        var absoluteFrame = incidentView.AbsoluteFrame;
        float handleX = absoluteFrame.Left + VerticalLineWidth;

        return new SKRect(
            absoluteFrame.Left,
            GetHandleTop(),
            handleX + HeaderWidth,
            AbsoluteFrame.Bottom);
    }

    private float GetHandleTop()
    {
        return _contentBand.GetGroupHandleTop(TopOffset);
    }

    /// <summary>
    /// Selected handles turn white, or dark slate gray when the incident colour is already white,
    /// so selection stays visible.
    /// </summary>
    private static SKColor GetHandleColor(IncidentViewModel incident)
    {
        if (!incident.IsSelected)
            return GetIncidentColor(incident);

        return GetIncidentColor(incident) == SKColors.White
            ? SKColors.DarkSlateGray
            : SKColors.White;
    }

    private static SKColor GetIncidentColor(IncidentViewModel incident)
    {
        // An empty or null colour string falls back to gray; otherwise the string is parsed as a
        // colour.
        return string.IsNullOrEmpty(incident.Color)
            ? SKColors.Gray
            : SKColor.Parse(incident.Color);
    }

    private bool TryGetGroupHandleHit(SKPoint location, out IncidentView? groupHandleHit)
    {
        // Highest ZIndex first, matching the reverse of the drawing order, so the visually topmost
        // handle wins.
        groupHandleHit = GetGroupIncidentViews()
            .OrderByDescending(static v => v.ZIndex)
            .FirstOrDefault(incidentView => HitHandle(incidentView, location));

        return groupHandleHit is not null;
    }

    private bool TryGetIncidentDropHit(SKPoint location, out IncidentView? incidentHit)
    {
        if (TryGetGroupHandleHit(location, out incidentHit))
            return true;

        // The fallback applies only during a handle drag with the pointer in the drag strip.
        if (!_isDraggingHandle || !HitHandleDragArea(location))
            return false;

        // Any incident with data counts here, not only groups; the first pick is one whose
        // horizontal span contains the pointer's x.
        incidentHit = GetIncidentDropTargetViews()
            .OrderByDescending(static v => v.ZIndex)
            .FirstOrDefault(incidentView => HitIncidentHorizontally(incidentView, location));

        // Failing that, the non-empty incident whose centre is nearest the pointer's x is chosen,
        // so a drop in the strip always finds a target when one exists.
        return incidentHit is not null
            || (incidentHit = GetIncidentDropTargetViews()
                .Where(static incidentView => !incidentView.AbsoluteFrame.IsEmpty)
                .OrderBy(incidentView => Math.Abs(incidentView.AbsoluteFrame.MidX - location.X))
                .FirstOrDefault()) is not null;
    }

    private IEnumerable<IncidentView> GetIncidentDropTargetViews()
    {
        return _incidentViewsProvider()?.Where(static v => v?.Data is not null) ?? Array.Empty<IncidentView>();
    }

    private static bool HitIncidentHorizontally(IncidentView incidentView, SKPoint location)
    {
        var absoluteFrame = incidentView.AbsoluteFrame;

        return !absoluteFrame.IsEmpty
            && absoluteFrame.Left <= location.X
            && location.X <= absoluteFrame.Right;
    }

    /// <summary>
    /// The left half of the target gives Before, so the shadow sits on its left edge. The right
    /// half gives After, with the shadow on the right edge. A pointer exactly at MidX counts as
    /// Before.
    /// </summary>
    private static DropPosition GetDropPosition(SKPoint location, IncidentView incidentView)
    {
        return incidentView.AbsoluteFrame.MidX < location.X
            ? DropPosition.After
            : DropPosition.Before;
    }

    private static float GetDropHandleX(IncidentView incidentView, DropPosition dropPosition)
    {
        // For a target spanning 100 to 200 and pointer x 160, the position is After and the shadow
        // sits at 200.
        return dropPosition == DropPosition.After
            ? incidentView.AbsoluteFrame.Right
            : incidentView.AbsoluteFrame.Left;
    }

    /// <summary>
    /// Shared by MouseUp, Drop and DragLeave, so every way a drag ends clears the flag, target and
    /// shadow together.
    /// </summary>
    private void ResetHandleDragState()
    {
        _isDraggingHandle = false;
        _draggedIncident = null;
        _dragHandleShadowX = null;
    }
}
