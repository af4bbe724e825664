/*
 * Draws a decoded bitmap on top of a rectangle shape, fitted to keep its aspect ratio inside the
 * bounds shrunk by the border thickness, then pushed toward an edge by the alignment settings. The
 * bitmap is decoded in the constructor and decoded again whenever the configuration reports an
 * ImageData change. When the configuration object is replaced, the change handler moves from the
 * old object to the new one, so edits made on the current configuration still reach the bitmap.
 */
using System.ComponentModel;
using SkiaSharp;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Shapes;

public class ImageShape : RectangleShape<IImageShapeConfiguration>, IShapeWithParent
{
    private SKBitmap? _bitmap;

    public ImageShape(
        IImageShapeConfiguration config,
        Guid id,
        SKRect? bounds = null)
        : base(config, id)
    {
        ArgumentNullException.ThrowIfNull(config);
        // Without explicit bounds, the value the base constructor set is kept.
        Bounds = bounds ?? Bounds;
        RegenerateBitmap();
        // Only the first configuration is hooked here; OnConfigurationChanged moves the hook on
        // later swaps.
        Configuration.PropertyChanged += Configuration_PropertyChanged;
    }

    protected override void OnConfigurationChanged(
        IImageShapeConfiguration? oldConfiguration,
        IImageShapeConfiguration? newConfiguration)
    {
        base.OnConfigurationChanged(oldConfiguration, newConfiguration);

        if (oldConfiguration != null)
        {
            oldConfiguration.PropertyChanged -= Configuration_PropertyChanged;
        }

        if (newConfiguration != null)
        {
            newConfiguration.PropertyChanged += Configuration_PropertyChanged;
        }
    }

    private void Configuration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the property name is compared, so any other property change reuses the decoded
        // bitmap.
        if (e.PropertyName == nameof(IShapeImageBackgroundConfiguration.ImageData))
        {
            RegenerateBitmap();
        }
    }

    public IShape? Parent { get; set; }

    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        base.DrawContent(canvas, paint, isEditing);
        DrawImage(canvas);
    }

    private void DrawImage(SKCanvas canvas)
    {
        // Nothing is drawn when there is no ImageData or decoding gave no bitmap.
        if (_bitmap == null)
        {
            return;
        }

        var bitmapSize = new SKSize(_bitmap.Width, _bitmap.Height);
        var drawArea = CleanDrawArea;
        var destinationRect = drawArea.AspectFit(bitmapSize);
        
        var xOffset = 0f;
        var yOffset = 0f;
        // Alignments other than Start and End leave the offset at 0, so the position AspectFit
        // chose stands. If a 100x100 bitmap is fitted into a 200x100 area at x 50..150, Start
        // gives an offset of -50 and End gives +50.
        switch (Configuration.ImageAlignment)
        {
            case Layout.Alignment.Start:
                xOffset = drawArea.Left - destinationRect.Left;
                break;
            case Layout.Alignment.End:
                xOffset = drawArea.Right - destinationRect.Right;
                break;
        }
        
        switch (Configuration.ImageVerticalAlignment)
        {
            case Layout.VerticalAlignment.Top:
                yOffset = drawArea.Top - destinationRect.Top;
                break;
            case Layout.VerticalAlignment.Bottom:
                yOffset = drawArea.Bottom - destinationRect.Bottom;
                break;
        }
        
        destinationRect.Offset(xOffset, yOffset);
        
        canvas.DrawBitmap(_bitmap, destinationRect, SKPaintHelper.BilinearBitmapSampling, SKPaintHelper.BilinearBitmapPaint);
    }

    private void RegenerateBitmap()
    {
        // The old bitmap is released before a new decode, and the field is cleared first so
        // missing data leaves no stale image.
        _bitmap?.Dispose();
        _bitmap = null;

        if (Configuration.ImageData != null)
        {
            _bitmap = ImageOrientationHelper.DecodeUpright(Configuration.ImageData);
        }
    }

    private SKRect CleanDrawArea
    {
        get
        {
            var drawArea = Bounds;
            // A negative inflate shrinks every side, so bounds 0,0,100,50 with border 2 become
            // 2,2,98,48 and the image stays off the border.
            drawArea.Inflate(-Configuration.BorderThickness, -Configuration.BorderThickness);
            return drawArea;
        }
    }
}
