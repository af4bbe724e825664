/*
 * Draws a background grid after the base render when IsGridVisible is set. A line is drawn at
 * every minor step, with every Nth line solid (major) and the rest dashed (minor). Spacing is
 * multiplied by the view model's scale when it implements IScalable, and the colour is gray
 * contrasted to BackgroundColor.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Skia.Views;

using Pelberia.Client.Skia.Utilities;

public abstract class SkiaGridCanvasView<T> : SkiaCanvasViewBase<T>
    where T : System.ComponentModel.INotifyPropertyChanged
{
    private bool _isGridVisible;
    public int MinorGridSize { get; set; } = 20;
    public int MajorGridSize { get; set; } = 100;
    public byte MinorGridAlpha { get; set; } = 255;
    public byte MajorGridAlpha { get; set; } = 255;

    protected SkiaGridCanvasView()
    {
        // The paints are built with the alpha values current at construction. RenderSelf reassigns
        // their colours each frame, so later changes to the alphas or the background still apply.
        // Minor lines are dashed at 1 px on, 2 px off.
        LinesStyleMinor = new SKPaint
        {
            IsAntialias = false,
            Color = SKColors.Gray.WithAlpha(MinorGridAlpha),
            StrokeWidth = 1,
            PathEffect = SKPathEffect.CreateDash(new float[] { 1, 2 }, 0)
        };

        LinesStyleMajor = new SKPaint
        {
            IsAntialias = false,
            Color = SKColors.Gray.WithAlpha(MajorGridAlpha),
            StrokeWidth = 1
        };
    }

    public SKPaint LinesStyleMinor { get; set; }
    public SKPaint LinesStyleMajor { get; set; }

    /// <summary>
    /// Scale.Y sets row spacing: with Scale.Y 2 and size 20, rows are 40 px apart.
    /// </summary>
    private float MinorGridSizeHeight => ViewModel is IScalable scalableViewModel
        ? scalableViewModel.Scale.Y * MinorGridSize
        : MinorGridSize;

    private float MinorGridSizeWidth => ViewModel is IScalable scalableViewModel
        ? scalableViewModel.Scale.X * MinorGridSize
        : MinorGridSize;

    public bool IsGridVisible
    {
        get => _isGridVisible;
        set
        {
            // The grid is redrawn only on an actual change.
            if (_isGridVisible != value)
            {
                _isGridVisible = value;
                InvalidateVisual();
            }
        }
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        base.RenderSelf(canvas, info);

        if (IsGridVisible)
        {
            LinesStyleMajor.Color = GetLineColor().WithAlpha(MajorGridAlpha);
            LinesStyleMinor.Color = GetLineColor().WithAlpha(MinorGridAlpha);

            // A minor size of zero would make the division below throw, so both sizes are reset to
            // 100 and 20.
            if (MinorGridSize == 0)
            {
                MajorGridSize = 100;
                MinorGridSize = 20;
            }

            var ratio = System.Math.Max(1, MajorGridSize / MinorGridSize);
            var step = 0;

            // Lines start at pixel 0 and stop before the canvas edge. step resets for the rows, so
            // both axes begin with a major line.
            for (var i = 0f; i < info.Width; i += MinorGridSizeWidth)
            {
                canvas.DrawLine(i, 0, i, info.Height, step == 0 ? LinesStyleMajor : LinesStyleMinor);
                step = (step + 1) % ratio;
            }

            step = 0;

            for (var i = 0f; i < info.Height; i += MinorGridSizeHeight)
            {
                canvas.DrawLine(0, i, info.Width, i, step == 0 ? LinesStyleMajor : LinesStyleMinor);
                step = (step + 1) % ratio;
            }
        }
    }

    private SKColor GetLineColor()
    {
        SKColor backColor = BackgroundColor;

        // Against a white background the gap between 255 and 128 exceeds 40, so gray is kept.
        // Against a 140 gray background, gray darkens to about 79.
        return SKColors.Gray.MakeContrastedTo(backColor);
    }
}
