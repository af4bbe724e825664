/*
 * Draws drop feedback while something is dragged over the timeline. It shows a vertical insertion
 * bar with inward triangles at the hovered view's top and bottom. It also shows an optional
 * caption box near the pointer with the drag data's OriginatorInfo text. Its frame covers the
 * parent grid's fixed rows through the base class.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using ReactiveUI;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class IncidentDropFeedbackView : ContentFillViewBase
{
    DragDropFeedbackData _dragData;
    IBrush _fill;

    public IBrush Fill
    {
        get => _fill;
        set => SetAndInvalidate(ref _fill, value);
    }

    public IncidentDropFeedbackView(DragDropFeedbackData dragData)
    {
        _dragData = dragData;
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        // Nothing is drawn unless the drag is over a view.
        if (_dragData.HoveredView is null) return;

        var hovered = _dragData.HoveredView.AbsoluteFrame;
        float lineX = 0;

        // A TrackableBox always gets the marker at its left edge; other views get the edge nearer
        // the pointer. Example: a view from 100 to 200 with the pointer at 170 gets lineX 198, so
        // the 3-point bar covers 198 to 201.
        if (_dragData.HoveredView is TrackableBox)
        {
            lineX = hovered.Left - 2;
        }
        else
        {
            lineX = hovered.MidX > _dragData.Location.X ? hovered.Left - 2 : hovered.Right - 2;
        }

        using (var lineAndTriangles = new SKPath())
        {
            var line = SKRect.Create(lineX, hovered.Top, 3, hovered.Height);

            lineAndTriangles.AddRect(line);

            // The triangle spans lineX-4 to lineX+7 and points 8 points inward to the bar's
            // centre.
            lineAndTriangles.MoveTo(new SKPoint(lineX - 4, hovered.Top));
            lineAndTriangles.LineTo(new SKPoint(lineX + 7, hovered.Top));
            lineAndTriangles.LineTo(new SKPoint(line.MidX, hovered.Top + 8));
            lineAndTriangles.LineTo(new SKPoint(lineX - 4, hovered.Top));

            Fill.Fill(canvas, lineAndTriangles);

            using var bottomTriangle = new SKPath();
            bottomTriangle.MoveTo(new SKPoint(lineX - 4, hovered.Bottom));
            bottomTriangle.LineTo(new SKPoint(lineX + 7, hovered.Bottom));
            bottomTriangle.LineTo(new SKPoint(line.MidX, hovered.Bottom - 8));
            bottomTriangle.LineTo(new SKPoint(lineX - 4, hovered.Bottom));

            Fill.Fill(canvas, bottomTriangle);
        }

        if (!string.IsNullOrEmpty(_dragData.OriginatorInfo))
        {
            using (var paint = new SKPaint { Color = SKColors.White })
            {
                // The box starts 20 right and 10 below the pointer, is 12 points wider than the
                // text and one row tall. The text sits 6 points in, after a 1-point border and a
                // 5-point inset.
                SKPoint location = _dragData.Location + new SKSize(20, 10);
                var textBounds = new SKRect();
                SkiaTextUtils.MeasureTextSafe(paint, _dragData.OriginatorInfo, ref textBounds);
                var padding = SKRect.Create(location, new SKSize(textBounds.Width + 12, Style.Sizing.Content.RowHeight));
                using var borderPaint = new SKPaint() { Color = SKColors.LightBlue };
                canvas.DrawRect(padding, borderPaint);
                padding.Inflate(-1,-1);
                using var fillPaint = new SKPaint() { Color = TimelineStyles.ActiveRowPaint.FillColor };
                canvas.DrawRect(padding, fillPaint);
                padding.Inflate(-5, -5);
                // Subtracting the text bounds' MidY centres the glyphs vertically, since measured
                // bounds are relative to the baseline.
                canvas.DrawText(_dragData.OriginatorInfo, new SKPoint(padding.Left, padding.MidY - textBounds.MidY), paint);
            }
        }
    }
}
