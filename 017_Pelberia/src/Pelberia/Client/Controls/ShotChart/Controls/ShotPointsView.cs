/*
 * Draws each shot point as a filled circle placed by its normalized court location inside the view
 * frame, then draws a ring around every point whose id is in SelectedPoints. RenderSelf can rotate
 * the canvas about the frame center by whole quarter-turns before handing off to RenderShotPoints.
 * RenderShotPoints takes its paints from RenderCache, keyed by shot point type. The fill paints
 * depend on the point radius, so _fillRadius records the radius they were built for.
 */
using Pelberia.Client.Controls.ShotChart.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.Controls;

/// <summary>
/// A view for displaying shot points.
/// </summary>
public class ShotPointsView : ShotChartThemeView
{
    /// <summary>
    /// A set of ids for the selected points.
    /// </summary>
    public HashSet<Guid> SelectedPoints { get; set; } = new();

    /// <summary>
    /// A collection of shot points to render.
    /// </summary>
    public IReadOnlyCollection<ShotPoint> ShotPoints { get; set; } = [];

    /// <summary>
    /// Gets or sets the number of clockwise quarter-turns to apply to the court.
    /// </summary>
    public int CourtRotationQuarters { get; set; }

    /// <summary>
    /// Radius the cached fill gradients were built for; it starts at zero, so the first render with
    /// a nonzero radius also clears the cache.
    /// </summary>
    private float _fillRadius;

    /// <inheritdoc />
    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (canvas.QuickReject(AbsoluteFrame))
        {
            return;
        }

        // ShotPoints has a public setter, and when it holds null nothing is drawn.
        if (ShotPoints is null)
        {
            return;
        }

        var radius = ShotChartTheme.GetShotPointRadius(AbsoluteFrame.Width, AbsoluteFrame.Height);
        var selected = SelectedPoints;

        canvas.Save();
        try
        {
            // Rotating about the frame center keeps the court in place; a value of 1 turns the
            // drawing 90 degrees clockwise and 2 turns it 180. The transform covers both the fills
            // and the selection rings.
            if (CourtRotationQuarters != 0)
            {
                canvas.Translate(AbsoluteFrame.MidX, AbsoluteFrame.MidY);
                canvas.RotateDegrees(CourtRotationQuarters * 90.0f);
                canvas.Translate(-AbsoluteFrame.MidX, -AbsoluteFrame.MidY);
            }

            RenderShotPoints(canvas, ShotPoints, selected, radius);
        }
        finally
        {
            // Restoring in finally undoes the rotation even if drawing throws, so later views
            // start from an unrotated canvas.
            canvas.Restore();
        }
    }

    private void RenderShotPoints(SKCanvas canvas, IReadOnlyCollection<ShotPoint> shotPoints, HashSet<Guid> selectedPoints, float radius)
    {
        // The fill gradients hold the radius they were built with, so a size change drops the
        // cached paints and they are rebuilt for the new radius.
        if (radius != _fillRadius)
        {
            RenderCache.Clear();
            _fillRadius = radius;
        }

        foreach (var shotPoint in shotPoints)
        {
            var isSelected = selectedPoints.Contains(shotPoint.Id);

            // The gradient is centered at the origin because each circle is drawn after
            // translating the canvas to the point's center, which lets one cached paint serve
            // every point of this type.
            var fillPaint = RenderCache.GetOrCreateItem(
                $"{shotPoint.ShotPointType}fill",
                () =>
                {
                    var color = ShotChartTheme.GetShotPointColor(shotPoint.ShotPointType);

                    return new SKPaint
                    {
                        Color = color,
                        IsAntialias = true,
                        Shader = SKShader.CreateRadialGradient(
                            new SKPoint(0, 0),
                            radius * 1.20f,
                            [color, color.WithAlpha(144)],
                            null,
                            SKShaderTileMode.Clamp),
                        BlendMode = ShotChartTheme.PointBlendMode,
                    };
                });

            var selectionFillPaint = RenderCache.GetOrCreateItem(
                $"{shotPoint.ShotPointType}stroke",
                () => new SKPaint
                {
                    Color = ShotChartTheme.GetShotPointColor(shotPoint.ShotPointType),
                    IsAntialias = true,
                    Style = SKPaintStyle.Fill,
                    BlendMode = ShotChartTheme.PointBlendMode,
                });

            canvas.Save();
            // Maps the normalized location into the frame: a location of (0.5, 0.25) in a frame at
            // left 10, top 20, 400 wide and 200 high lands at (210, 70).
            canvas.Translate(
                (shotPoint.ShotLocation.X * AbsoluteFrame.Width) + AbsoluteFrame.Left,
                (shotPoint.ShotLocation.Y * AbsoluteFrame.Height) + AbsoluteFrame.Top);

            canvas.DrawCircle(0, 0, radius * 1.20f, isSelected ? selectionFillPaint : fillPaint);
            canvas.Restore();
        }

        var selectionPaint = RenderCache.GetOrCreateItem(
            "selection",
            () => new SKPaint
            {
                Color = ShotChartTheme.PointSelectionColor,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 2,
                IsAntialias = true,
            });

        // A second pass draws the rings after all fills, so no later fill covers a selection ring.
        foreach (var shotPoint in shotPoints)
        {
            if (!selectedPoints.Contains(shotPoint.Id))
            {
                continue;
            }

            var center = GetCenter(shotPoint);
            var radiusRect = new SKRect(center.X, center.Y, center.X, center.Y);
            radiusRect.Inflate((float)(radius * 1.50), (float)(radius * 1.50));
            canvas.DrawCircle(center.X, center.Y, (float)(radius * 1.50), selectionPaint);
        }
    }

    private SKPoint GetCenter(ShotPoint shotPoint) =>
        new((shotPoint.ShotLocation.X * AbsoluteFrame.Width) + AbsoluteFrame.Left, (shotPoint.ShotLocation.Y * AbsoluteFrame.Height) + AbsoluteFrame.Top);
}
