/*
 * Draws one frame marker as a line through the rect it is given, with a separate paint while
 * hovered. It hit-tests against that same stored rect and reports any hit as Thumb.
 */
using Pelberia.Client.Controls.Slider.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;

namespace Pelberia.Client.Controls.Slider.Shapes;

internal class SliderFrameMarkerShape : IHoverable, IHitTestable
{
    private readonly ICanvasVisualControl _canvasVisual;
    private SKRect _markerRect;
    private bool _isHovered;

    public bool IsHovered
    {
        get => _isHovered;
        set
        {
            if (_isHovered != value)
            {
                _isHovered = value;
                _canvasVisual.InvalidateVisual();
            }
        }
    }

    public SliderFrameMarkerViewModel ViewModel { get; }

    public SliderFrameMarkerShape(SliderFrameMarkerViewModel viewModel, ICanvasVisualControl canvasVisual)
    {
        ViewModel = viewModel;
        _canvasVisual = canvasVisual;
    }

    /// <summary>
    /// SKRect.Inflate moves left and right out by 2 pixels each, so a zero-width line becomes a
    /// 4-pixel-wide target.
    /// </summary>
    private static readonly SKSize InflatedHitArea = new SKSize(2f, 0f);

    internal void Draw(SKCanvas canvas, SKRect markerRect)
    {
        _markerRect = markerRect;

        var paint = IsHovered
            ? Styles.FrameMarkerHoverPaint
            : Styles.FrameMarkerPaint;

        // Runs from the rect's top-left to its bottom-right corner, so a zero-width rect gives a
        // vertical line.
        canvas.DrawLine(markerRect.Left, markerRect.Top, markerRect.Right, markerRect.Bottom, paint);
    }

    /// <summary>
    /// A hit on the last drawn marker line, widened by the inflated hit area.
    /// </summary>
    public bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        var area = SKRect.Inflate(_markerRect, InflatedHitArea.Width, InflatedHitArea.Height);
        partHit = area.Contains(location) ? ShapePartHit.Thumb : ShapePartHit.None;
        return partHit != ShapePartHit.None;
    }
}
