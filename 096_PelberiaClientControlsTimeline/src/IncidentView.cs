/*
 * Draws one incident as a bar on a timeline: a container holding a grid-bordered fill box, an
 * inner black border box, a state border box, clip flag and indicator views and a centred title
 * label. Layout sets the bar's width from ScaledDuration, and GetAbsoluteFrame places it
 * horizontally from ScaledPosition plus the current horizontal scroll offset, storing the result
 * on the view model. Subscriptions to the view model and to the timeline's IsActivePanel update
 * border sides, relayout or repaint, and are tied to the container's Disposables. The fill, the
 * state border colour and the opacity are resolved when painting through delegate-backed brushes,
 * so they follow state changes without rebuilding child views. Rendering and hit testing cut off
 * the part of the bar lying left of the layout frame's left edge.
 */
using System.Reactive.Disposables;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.Views.Special;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Controls.Timeline;

/// <summary>
/// View for an incident in a <see cref="TimelineView"/>
/// </summary>
internal class IncidentView : Pelberia.Client.Skia.Layout.Container, IHScrollable, IHitTestable, IMouseInteractive, IGraphicallySelectable
{
    /// <summary>
    /// Layout subtracts this from the scaled duration; Render inflates its bounds by it and starts
    /// its left clip one unit past the layout edge.
    /// </summary>
    private const int WidthOffset = 1;
    /// <summary>
    /// Lower bound on bar width, so a zero or tiny duration still gives a visible bar.
    /// </summary>
    private const int MinWidth = 3;
    private const float StateBorderWidth = 2;
    private const float StateBorderMargin = 0;
    internal const float StateBorderOutsideOverflow = 1f;
    private const float InternalBorderWidth = 1;
    private const float InternalBorderMargin = 1.5f;

    /// <summary>
    /// ApplyOpacity picks one of these: disabled when not enabled, hovered when enabled and hovered
    /// or selected, default otherwise.
    /// </summary>
    private static readonly byte DisabledOpacity = 38;
    private static readonly byte DefaultOpacity = 220;
    private static readonly byte HoveredOpacity = 255;

    /// <summary>
    /// Ten days in milliseconds (864,000,000), added to Position for selected incidents so they
    /// sort above unselected ones whose Position is not that much larger.
    /// </summary>
    private static readonly double ZIndexOffset = TimeSpan.FromDays(10).TotalMilliseconds;

    private static readonly ColorBrush SelectedColor = new(SKColors.LightGray);
    private static readonly ColorBrush SelectedInactiveColor = new(SKColors.DarkGray);
    private static readonly ColorBrush PlayingColor = new(SKColors.DeepSkyBlue);

    private static readonly ColorBrush NotSelectedViewPaint = new(TimelineStyles.Transparent);
    private static readonly ColorBrush InternalBorderColor = new(SKColors.Black);
    private static readonly Stroke InternalBorderStroke = new(InternalBorderWidth, InternalBorderColor);

    protected static readonly ColorBrush LightForeground = new(TimelineStyles.IncidentTitleLightForeground.FillColor);
    protected static readonly ColorBrush DarkForeground = new(TimelineStyles.IncidentTitleDarkForeground.FillColor);
    protected static readonly ColorBrush DisabledForeground = new(TimelineStyles.IncidentTitleDisabledForeground.FillColor);

    private readonly BorderSides _bordersStyle;
    private readonly BaseTimelineViewModel _timeline;
    private readonly INativeHost _host;

    /// <summary>
    /// Per-instance brushes built from the incident colour; SelectedViewPaint is the same object as
    /// InactiveViewPaint when the colour is void.
    /// </summary>
    private readonly ColorBrush InactiveViewPaint;
    private readonly ColorBrush SelectedViewPaint;

    public IncidentViewModel Data { get; }

    private float HScrollOffset { get; set; }

    /// <summary>
    /// Stacking order: playing clip first, then focused, then 10 plus Position, plus ZIndexOffset
    /// when selected; e.g. Position 500 gives 510 unselected and 864,000,510 selected.
    /// </summary>
    public override uint ZIndex
    {
        get
        {
            if (Data.IsInPlayingClip)
            {
                return uint.MaxValue;
            }

            if (Data.IsFocused)
            {
                return uint.MaxValue - 1;
            }

            double position = Data.Position;

            if (Data.IsSelected)
            {
                position += ZIndexOffset;
            }

            return 10 + ConvertSafe.ToUInt32(position);
        }
        // Assignments are discarded so the order always follows the incident's current state.
        set
        {
        }
    }

    public IncidentView(IncidentViewModel dataContext, BorderSides borders, INativeHost host, BaseTimelineViewModel timeline)
    {
        _bordersStyle = borders;
        _host = host;
        _timeline = timeline ?? throw new ArgumentNullException(nameof(timeline));
        Data = dataContext ?? throw new ArgumentNullException(nameof(dataContext));

        // Both brushes must exist before ApplyOpacity runs, because it writes opacity to each of
        // them.
        InactiveViewPaint = GetBrushForColor(dataContext.Color);
        SelectedViewPaint = CreateSelectedFillBrush(InactiveViewPaint);

        ApplyOpacity();

        // Width depends on ScaledDuration, so its changes require a new layout, while a title
        // change only needs a repaint because the label reads Title through its template.
        Data.WhenAnyValue(_ => _.ScaledDuration)
            .Subscribe(_ => InvalidateLayout())
            .DisposeWith(Disposables);

        Data.WhenAnyValue(_ => _.Title)
            .Subscribe(_ => Invalidate())
            .DisposeWith(Disposables);

        DefineViews();
    }

    private ColorBrush GetBrushForColor(string? colorString)
    {
        if (string.IsNullOrEmpty(colorString))
        {
            return new VoidColorBrush();
        }

        SKColor color = SKColor.Parse(colorString);

        if (color == SKColors.Transparent)
        {
            return new VoidColorBrush();
        }

        return new ColorBrush(color);
    }

    /// <summary>
    /// A void brush is returned unchanged, making both view brushes one object; ApplyOpacity relies
    /// on ReferenceEquals to avoid setting it twice.
    /// </summary>
    private static ColorBrush CreateSelectedFillBrush(ColorBrush baseBrush)
    {
        if (baseBrush is VoidColorBrush)
        {
            return baseBrush;
        }

        return new ColorBrush(baseBrush.FillColor.Darken(40));
    }

    private void DefineViews()
    {
        // The fill is resolved through GetFillForView each time the box paints, so selection and
        // opacity changes need no new brush.
        AddView(new Box
        {
            Border = new Stroke(1, new ColorBrush(TimelineStyles.GridLinesColor)),
            BorderSides = _bordersStyle,
            Fill = new BrushProxy(GetFillForView)
        });

        Box boxInternalBorder = new()
        {
            Margin = new Margin(InternalBorderMargin),
            Border = InternalBorderStroke,
            BorderSides = GetBorderSidesForView(),
        };

        AddView(boxInternalBorder);

        Box box = new()
        {
            Margin = new Margin(StateBorderMargin),
            Border = new Stroke(StateBorderWidth, new SelectionBorderBrush(GetBorderStrokeColor)),
            BorderSides = GetBorderSidesForView(),
        };

        AddView(box);

        // Keeps the state border box and the inner border box on the same sides and then repaints.
        void CheckSelectedStatus()
        {
            BorderSides sides = GetBorderSidesForView();
            box.BorderSides = sides;
            boxInternalBorder.BorderSides = sides;
            Invalidate();
        }

        Data.WhenAnyValue(x => x.IsSelected, x => x.IsMouseOver, x => x.IsActivated, x => x.IsFocused, x => x.IsInPlayingClip)
            .Subscribe(_ => CheckSelectedStatus())
            .DisposeWith(Disposables);

        // The active panel only changes the border colour of highlighted incidents; a playing clip
        // keeps its colour, so it is skipped.
        _timeline.WhenAnyValue(x => x.IsActivePanel)
            .Subscribe(a =>
            {
                if (Data.IsSelected || Data.IsMouseOver || Data.IsActivated || Data.IsFocused)
                {
                    if (!Data.IsInPlayingClip)
                    {
                        CheckSelectedStatus();
                    }
                }
            }).DisposeWith(Disposables);

        AddView(new ClipFlagView(Data));
        AddView(new ClipIndicatorsView(Data));
        // In the base class the foreground is chosen once here by contrast against the incident
        // colour; subclasses may return a brush that re-evaluates.
        AddView(new Label
        {
            HorizontalAlignment = Alignment.Center,
            TextSize = 10,
            ForegroundBrush = GetForegroundBrush(),
            HideIfTruncated = true,
            TextTemplate = () => Data.Title ?? "",
        });
    }

    /// <summary>
    /// Every child receives the full local rectangle at the origin, so all of them overlay the bar
    /// and their own margins do the insetting.
    /// </summary>
    protected override void LayoutChildren(SKRect available)
    {
        foreach (View child in Children)
        {
            child.Layout(new SKRect(0, 0, available.Width, available.Height));
        }
    }

    public override void Layout(SKRect available)
    {
        // Width is ScaledDuration minus WidthOffset, at least MinWidth: 40 gives 39, 3.5 gives 3;
        // horizontal placement is added later in GetAbsoluteFrame.
        base.Layout(SKRect.Create(available.Left, available.Top, Math.Max((float)Data.ScaledDuration - WidthOffset, MinWidth), available.Height));
    }

    public void ScrollHorizontallyByOffset(double offset)
    {
        HScrollOffset = (float)offset;
        // Drops the cached absolute frame so the next read recomputes it with the new offset.
        ResetAbsoluteFrame();
    }

    protected override SKRect GetAbsoluteFrame()
    {
        SKRect parentAbsoluteFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;

        // X = parent X + layout X + scroll offset + ScaledPosition; e.g. 100 + 0 + (-50) + 200 =
        // 250.
        SKRect absoluteFrame = SKRect.Create(parentAbsoluteFrame.Location + LayoutFrame.Location + new SKPoint(HScrollOffset + Convert.ToSingle(Data.ScaledPosition), 0),
            new SKSize(LayoutFrame.Size.Width, LayoutFrame.Size.Height));

        // Side effect on every computation, including calls from IsSelectedByArea.
        Data.LastAbsoluteFrame = absoluteFrame;

        return absoluteFrame;
    }

    protected virtual IBrush GetFillForView()
    {
        // Reapplied on each fill request so opacity follows hover, selection and enabled state at
        // paint time.
        ApplyOpacity();
        return ShouldUseSelectedFill() ? SelectedViewPaint : InactiveViewPaint;
    }

    /// <summary>
    /// A focused incident keeps its normal fill even while selected.
    /// </summary>
    private bool ShouldUseSelectedFill() => Data.IsSelected && !Data.IsFocused;

    internal SKColor GetFillColorForTests() =>
        GetFillForView() is ColorBrush brush ? brush.FillColor : SKColors.Transparent;

    protected virtual IBrush GetForegroundBrush() =>
        InactiveViewPaint.ChooseBestContrastColor(LightForeground, DarkForeground);

    /// <summary>
    /// Priority: playing colour, then a selection colour for selected or hovered incidents
    /// depending on whether the panel is active, else transparent.
    /// </summary>
    internal IBrush GetBorderStrokeColor()
    {
        if (Data.IsInPlayingClip)
        {
            return PlayingColor;
        }

        if (Data.IsSelected || Data.IsMouseOver)
        {
            return _timeline.IsActivePanel ? SelectedColor : SelectedInactiveColor;
        }

        return NotSelectedViewPaint;
    }

    protected virtual BorderSides GetBorderSidesForView()
    {
        if (Data.IsInPlayingClip || Data.IsSelected)
        {
            return BorderSides.All;
        }

        if (Data.IsMouseOver)
        {
            // Hover alone outlines only the top and right edges.
            return BorderSides.Top | BorderSides.Right;
        }

        return BorderSides.None;
    }

    public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
    {
        SKRect bounds = AbsoluteFrame;
        // Inflated so the one-unit border overflow is not rejected early.
        bounds.Inflate(WidthOffset, WidthOffset);

        if (canvas.QuickReject(bounds))
        {
            return;
        }
        
        // The bar has scrolled entirely past the left edge, so nothing is drawn.
        if (AbsoluteFrame.Right + WidthOffset <= LayoutFrame.Left)
        {
            return;
        }
        
        // Save and Restore are both conditioned on this test, so they stay paired only if
        // AbsoluteFrame does not change during base.Render.
        if (AbsoluteFrame.Left < LayoutFrame.Left)
        {
            canvas.Save();
            SKRect clipRect = SKRect.Create(LayoutFrame.Left + WidthOffset, AbsoluteFrame.Top,
                AbsoluteFrame.Width - (LayoutFrame.Left - AbsoluteFrame.Left), AbsoluteFrame.Height);
            clipRect.Inflate(WidthOffset, WidthOffset);
            // Inflate also moved the left edge outward; resetting it keeps the cut exactly one
            // unit past the layout edge.
            clipRect.Left = LayoutFrame.Left + WidthOffset;
            canvas.ClipRect(clipRect);
        }

        base.Render(canvas, info, layerType);

        if (AbsoluteFrame.Left < LayoutFrame.Left)
        {
            canvas.Restore();
        }
    }

    public override void MouseMove(MouseEventData eventData)
    {
        // Only the first move after entering sets hover state and shows the tooltip.
        if (Data.IsMouseOver)
        {
            return;
        }
        Data.IsMouseOver = true;
        _host.SetToolTip(this, Tooltip, 400);
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        _host.SetToolTip(this, default, 400);
        Data.IsMouseOver = false;
    }

    public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
    {
        hitPoint = ShapePartHit.None;
        // Trims the part left of the layout edge, matching the region Render leaves visible.
        SKRect relevantAbsoluteFrame = AbsoluteFrame.Left < LayoutFrame.Left
            ? SKRect.Create(LayoutFrame.Left, AbsoluteFrame.Top, AbsoluteFrame.Width - (LayoutFrame.Left - AbsoluteFrame.Left), AbsoluteFrame.Height)
            : AbsoluteFrame;

        // A point inside the frame counts only if some child's frame also contains it.
        if (relevantAbsoluteFrame.Contains(location) && Children.Any(x => x.AbsoluteFrame.Contains(location)))
        {
            hitPoint = ShapePartHit.Inside;
            return true;
        }

        return false;
    }

    private void ApplyOpacity()
    {
        // E.g. enabled and selected gives 255, enabled and idle 220, disabled 38 whatever the
        // hover state.
        byte opacity = Data.IsEnabled
            ? Data.IsMouseOver || Data.IsSelected ? HoveredOpacity : DefaultOpacity
            : DisabledOpacity;

        InactiveViewPaint.Opacity = opacity;

        if (!ReferenceEquals(SelectedViewPaint, InactiveViewPaint))
        {
            SelectedViewPaint.Opacity = opacity;
        }
    }

    public void SetSelection(bool isSelected) => Data.IsSelected = isSelected;

    public bool IsSelectedByArea(SKRect selectionArea) => GetAbsoluteFrame().IntersectsWith(selectionArea);

    public ToolTipBaseViewModel? Tooltip => Data.Tooltip;

    /// <summary>
    /// Forwards each call to whatever brush the delegate returns at that moment; a null result
    /// draws nothing and reports transparent.
    /// </summary>
    private sealed class SelectionBorderBrush : IBrush
    {
        private readonly Func<IBrush> _strokeColorSource;

        public SelectionBorderBrush(Func<IBrush> strokeColorSource)
        {
            _strokeColorSource = strokeColorSource;
        }

        public SKColor FillColor => _strokeColorSource()?.FillColor ?? SKColors.Transparent;

        public void Text(SKCanvas canvas, string text, SKRect frame, SKTypeface typeface, float size, TextDecoration decorations)
            => _strokeColorSource()?.Text(canvas, text, frame, typeface, size, decorations);

        public void Fill(SKCanvas canvas, SKPath path)
            => _strokeColorSource()?.Fill(canvas, path);

        public void FillRect(SKCanvas canvas, SKRect rect)
            => _strokeColorSource()?.FillRect(canvas, rect);

        public void Stroke(SKCanvas canvas, SKPath path, float size, StrokeStyle style, SKStrokeCap cap, SKStrokeJoin join, bool isAntialias = true)
            => _strokeColorSource()?.Stroke(canvas, path, size, style, cap, join, isAntialias);
    }
}
