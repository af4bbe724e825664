/*
 * Draws the playhead handle above the timeline content: a rounded rectangle with a pointed shape
 * beneath it. The handle is centred horizontally on the playhead position. Its frame moves when
 * Timing.ScaledPosition changes or when horizontal scrolling sets a new offset. Pointer movement
 * inside the frame switches to a lighter fill, and hit testing reports the frame as the playhead
 * thumb.
 */
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Utilities;
using Style = Pelberia.Client.Controls.Timeline.Styles.Style;
using Pelberia.Client.Controls.Timeline.Styles;

namespace Pelberia.Client.Controls.Timeline;

public class TicklineHeaderView : View, IHScrollable, IHitTestable, IMouseInteractive
{
    private readonly TimelineViewModel _dataContext;
    /// <summary>
    /// Base colour. The hovered brush is this colour lightened by 40.
    /// </summary>
    private readonly SKColor _fillColor = SKColor.Parse("#CC0033");
    private readonly IBrush _fillNormalBrush;
    private readonly IBrush _fillHoveredBrush;

    /// <summary>
    /// Set only by the mouse handlers below and read through GetFillBrush.
    /// </summary>
    internal bool IsMouseOver { get; private set; }

    private float ScrollOffset { get; set; }

    public override RenderLayerType RenderLayerType => RenderLayerType.Foreground;

    /// <summary>
    /// Shifted left by half the header width so the handle is centred where TicklineView draws its
    /// line. For example, with layout left 0, header width 12, scroll -100 and scaled position 250,
    /// the frame starts at 0 - 6 - 100 + 250 = 144 and is centred at 150.
    /// </summary>
    protected override SKRect GetAbsoluteFrame()
    {
        return SKRect.Create(
            new SKPoint(LayoutFrame.Left - Style.Sizing.Tickline.HeaderWidth / 2f + ScrollOffset + Convert.ToSingle(_dataContext.Timing.ScaledPosition), LayoutFrame.Top),
            LayoutFrame.Size);
    }

    public TicklineHeaderView(TimelineViewModel dataContext)
    {
        _dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
        // Only the playhead position is watched here. Scrolling updates the frame through
        // ScrollHorizontallyByOffset instead.
        _dataContext
            .WhenAnyValue(x => x.Timing.ScaledPosition)
            .Subscribe(_ =>
            {
                ResetAbsoluteFrame();
                Invalidate();
            }).DisposeWith(Disposables);
        _fillNormalBrush = new ColorBrush(_fillColor);
        _fillHoveredBrush = new ColorBrush(_fillColor.Lighten(40));
        // The largest possible z-index value.
        ZIndex = uint.MaxValue;
    }

    /// <summary>
    /// Keeps the available left, top and height but narrows the width to the header width.
    /// </summary>
    public override void Layout(SKRect available)
    {
        var frame = SKRect.Create(
            available.Left,
            available.Top,
            Style.Sizing.Tickline.HeaderWidth,
            available.Height);

        base.Layout(frame);
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (canvas.QuickReject(AbsoluteFrame))
        {
            return;
        }

        // Hides the handle once its centre lies left of the layout's left edge, for example when
        // the playhead is scrolled out of view to the left.
        if (LayoutFrame.Left > AbsoluteFrame.Left + Style.Sizing.Tickline.HeaderWidth / 2f)
        {
            return;
        }

        var fillBrush = GetFillBrush();

        // The cached paths are built from AbsoluteFrame coordinates at the moment they are
        // composed.
        var topPath = RenderCache.GetOrCreateItem("headerTop", ComposeHeaderTop);
        fillBrush.Fill(canvas, topPath);

        var bottomPath = RenderCache.GetOrCreateItem("headerBottom", ComposeHeaderBottom);
        fillBrush.Fill(canvas, bottomPath);

    }

    internal IBrush GetFillBrush()
    {
        return !IsMouseOver ? _fillNormalBrush : _fillHoveredBrush;
    }

    /// <summary>
    /// Header width wide and HeaderHeight - 8 tall, with corner radius 5.
    /// </summary>
    private SKPath ComposeHeaderTop()
    {
        var path = new SKPath();

        var topRect = SKRect.Create(
            AbsoluteFrame.Left,
            AbsoluteFrame.Top,
            Style.Sizing.Tickline.HeaderWidth,
            Style.Sizing.Tickline.HeaderHeight - 8);

        path.AddRoundRect(topRect, 5, 5);

        return path;
    }

    /// <summary>
    /// Five-point shape that starts half a header width below the top, overlapping the rounded
    /// rectangle, and narrows to a tip at the centre. For example, with width 12, its sides run
    /// from y 6 to 11 and the tip sits at (6, 20) relative to the frame's top-left.
    /// </summary>
    private SKPath ComposeHeaderBottom()
    {
        var halfHeaderWidth = Style.Sizing.Tickline.HeaderWidth / 2f;

        var path = new SKPath();

        path.MoveTo(AbsoluteFrame.Left, AbsoluteFrame.Top + halfHeaderWidth);
        path.LineTo(AbsoluteFrame.Left, AbsoluteFrame.Top + halfHeaderWidth + 5f);
        path.LineTo(AbsoluteFrame.Left + Style.Sizing.Tickline.HeaderWidth / 2f, AbsoluteFrame.Top + halfHeaderWidth + 14f);
        path.LineTo(AbsoluteFrame.Left + Style.Sizing.Tickline.HeaderWidth, AbsoluteFrame.Top + halfHeaderWidth + 5f);
        path.LineTo(AbsoluteFrame.Left + Style.Sizing.Tickline.HeaderWidth, AbsoluteFrame.Top + halfHeaderWidth);
        path.Close();

        return path;
    }

    /// <summary>
    /// Replaces the stored offset rather than adding to it.
    /// </summary>
    public void ScrollHorizontallyByOffset(double offset)
    {
        ScrollOffset = (float)offset;
        ResetAbsoluteFrame();
        Invalidate();
    }

    public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
    {
        hitPoint = ShapePartHit.None;
        if (IsHittingPlayhead(location))
        {
            hitPoint = ShapePartHit.Thumb;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Redraws only when hover state actually flips, not on every move.
    /// </summary>
    public override void MouseMove(MouseEventData eventData)
    {
        var isMouseOver = IsHittingPlayhead(eventData.Location);
        if (IsMouseOver != isMouseOver)
        {
            // Flipping is the same as assigning isMouseOver here, because the two values differ.
            IsMouseOver = !IsMouseOver;
            Invalidate();
        }
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        IsMouseOver = false;
        Invalidate();
    }

    /// <summary>
    /// Tests the whole frame rectangle, which spans the full available height and so also covers
    /// area below the drawn shapes.
    /// </summary>
    private bool IsHittingPlayhead(SKPoint location)
    {
        return AbsoluteFrame.Contains(location);
    }
}
