/*
 * Shows one clock tick on the timeline as a small grid. It holds the time text, plus a
 * right-aligned header in front of it when the view model has one. Its horizontal place comes from
 * the view model's scaled position at the timeline's current scale plus a scroll offset, not from
 * layout. Layout fixes the size at 70×14. ScrollHorizontallyByOffset moves the clock, and Render
 * clips any part that has scrolled left of the layout frame.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class ClockView : Grid, IMeasurable, IHScrollable
{
    private static readonly SKTypeface TypeFace = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal);

    private readonly ClockViewModel _dataContext;
    private readonly TimelineViewModel _timeline;

    private const int FontSize = 9;

    public ClockViewModel DataContext => _dataContext;

    public SKSize DesiredSize => new(70, 14);

    public bool IsHidden { get; set; }

    private float ScrollOffset { get; set; }

    public ClockView(ClockViewModel dataContext, TimelineViewModel timeline)
    {
        _dataContext = dataContext;
        _timeline = timeline;
        DefineLayout();
        DefineViews();
    }

    protected override SKRect GetAbsoluteFrame()
    {
        var parentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;
        // X is built from the parent's left edge, the scroll offset and the scaled position, while
        // Y comes only from the layout frame; e.g. parent left 100, offset -30 and scaled position
        // 200 give a left edge of 270.
        var topLeft = parentFrame.Location +
                      new SKPoint(0, LayoutFrame.Location.Y) +
                      new SKPoint(ScrollOffset + Convert.ToSingle(_dataContext.GetScaledPosition(_timeline.Timing.Scale)),
                          0);

        var size = LayoutFrame.Size;
        
        return SKRect.Create(topLeft, size);
    }

    #region Layout

    private void DefineLayout()
    {
        DefineColumns();
        RowDefinitions = [Definition.Stars(1)];
    }

    /// <summary>
    /// With a header, the first column is sized to the header text and the second is a fixed 50
    /// points. The default width of 0 applies only until DefineViews measures the header.
    /// </summary>
    private void DefineColumns(float firstColumnWidth = 0)
    {
        if (!string.IsNullOrEmpty(_dataContext.Header))
            ColumnDefinitions =
            [
                Definition.Points(firstColumnWidth),
                Definition.Points(50)
            ];
        else
            ColumnDefinitions = [Definition.Stars(1)];
    }

    #endregion

    #region Views

    private void DefineViews()
    {
        if (!string.IsNullOrEmpty(_dataContext.Header))
        {
            var label = new Label
            {
                TextSize = FontSize,
                HorizontalPadding = 0,
                Typeface = TypeFace,
                ForegroundBrush = TimelineStyles.TimeBarQuarterFontBrush,
                HorizontalAlignment = Alignment.End,
                Text = _dataContext.Header
            };
            // Columns are defined again once the header label can be measured, so the first column
            // fits the header text exactly.
            DefineColumns(label.Measure());
            AddView(label, 0, 0);
            AddView(new Label
            {
                TextSize = FontSize,
                Typeface = TypeFace,
                ForegroundBrush = TimelineStyles.TimeBarFontBrush,
                HorizontalAlignment = Alignment.Start,
                Text = _dataContext.Time
            }, 1, 0);
        }
        else
            AddView(new Label
            {
                TextSize = FontSize,
                ForegroundBrush = TimelineStyles.TimeBarFontBrush,
                Typeface = TypeFace,
                Text = _dataContext.Time
            }, 0, 0);
    }

    #endregion

    public override void Layout(SKRect available)
    {
        // The available width and height are ignored. The clock always gets its 70×14 desired
        // size, placed 5 below the top of the available area.
        base.Layout(SKRect.Create(available.Left, available.Top + 5, DesiredSize.Width, DesiredSize.Height));
    }

    public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
    {
        if (IsHidden) return;

        if (canvas.QuickReject(AbsoluteFrame)) return;

        // A clock lying wholly left of the layout frame's left edge is not drawn at all.
        if (AbsoluteFrame.Right <= LayoutFrame.Left) return;

        // When only partly left of the edge, drawing is clipped to start at LayoutFrame.Left; e.g.
        // absolute left 80, width 70 and layout left 100 give a clip 50 wide from x 100.
        if (AbsoluteFrame.Left < LayoutFrame.Left)
        {
            canvas.Save();
            canvas.ClipRect(SKRect.Create(LayoutFrame.Left, AbsoluteFrame.Top,
                    AbsoluteFrame.Width - (LayoutFrame.Left - AbsoluteFrame.Left), AbsoluteFrame.Height),
                SKClipOperation.Intersect, false);
        }
        
        base.Render(canvas, info, layerType);
        
        // This matches the Save taken above under the same condition, keeping the canvas save
        // stack balanced.
        if (AbsoluteFrame.Left < LayoutFrame.Left)
            canvas.Restore();
    }

    public void ScrollHorizontallyByOffset(double offset)
    {
        ScrollOffset = (float)offset;
        // The absolute frame is reset after storing the offset so that the next position reflects
        // the new scroll.
        ResetAbsoluteFrame();
    }

    public override string? ToString() => _dataContext?.ToString();
}
