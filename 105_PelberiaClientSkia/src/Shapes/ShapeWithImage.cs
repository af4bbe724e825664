/*
 * Draws a bitmap decoded from the configuration's image data on top of the base content. It
 * decodes upright at construction, whenever ImageData changes, and when the configuration is
 * replaced, moving the change handler from the old configuration to the new one.
 * GetImageDestinationRect places the image by horizontal and vertical alignment inside the bounds
 * inset by the border thickness.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes;

[DebuggerDisplay("{Configuration?.Text}")]
public abstract class ShapeWithImage<TViewModel> : ActionableShape<TViewModel, IShapeState>
    where TViewModel : class, ITaggableTextBoxConfiguration
{
    /// <summary>
    /// Owned by this shape: disposed before each replacement, and null whenever there is no image
    /// data.
    /// </summary>
    private SKBitmap? _bitmap;

    protected ShapeWithImage(TViewModel config, Guid id, ShapeType type) : base(config, id, type)
    {
        RegenerateBitmap();
        Configuration.PropertyChanged += Configuration_PropertyChanged;
    }

    /// <summary>
    /// Unhooking the old configuration stops its changes from triggering a redecode. A new bitmap
    /// is decoded only when a new configuration exists.
    /// </summary>
    protected override void OnConfigurationChanged(TViewModel? oldConfiguration, TViewModel? newConfiguration)
    {
        base.OnConfigurationChanged(oldConfiguration, newConfiguration);
        if (oldConfiguration is not null)
        {
            oldConfiguration.PropertyChanged -= Configuration_PropertyChanged;
        }

        if (newConfiguration is not null)
        {
            newConfiguration.PropertyChanged += Configuration_PropertyChanged;
            RegenerateBitmap();
        }
    }

    private void Configuration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Configuration.ImageData))
        {
            RegenerateBitmap();
        }
    }

    /// <summary>
    /// Disposing and nulling before decoding means a failed decode leaves _bitmap null rather than
    /// pointing at a disposed bitmap.
    /// </summary>
    private void RegenerateBitmap()
    {
        _bitmap?.Dispose();
        _bitmap = null;

        if (Configuration.ImageData is not null)
        {
            _bitmap = ImageOrientationHelper.DecodeUpright(Configuration.ImageData);
        }
    }

    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        base.DrawContent(canvas, paint, isEditing);
        DrawImage(canvas);
    }

    private void DrawImage(SKCanvas canvas)
    {
        if (_bitmap is null)
        {
            return;
        }

        var drawRect = GetImageDestinationRect(CleanDrawArea);
        canvas.DrawBitmap(_bitmap, drawRect, SKPaintHelper.BilinearBitmapSampling, SKPaintHelper.BilinearBitmapPaint);
    }

    /// <summary>
    /// Stretch fills the whole area. An image that fits is drawn at native size, centred by
    /// default: in an area 200 wide starting at 0, a 50-wide image gets left 75, while End gives
    /// 150 and Start gives 0. DrawImage calls this only after checking _bitmap.
    /// </summary>
    internal SKRect GetImageDestinationRect(SKRect drawAreaBounds)
    {
        if (Configuration.ImageAlignment is Alignment.Stretch)
        {
            return drawAreaBounds;
        }

        var imageSize = new SKSize(_bitmap!.Width, _bitmap.Height);
        if (imageSize.Width <= drawAreaBounds.Width && imageSize.Height <= drawAreaBounds.Height)
        {
            var left = drawAreaBounds.MidX - (imageSize.Width / 2);
            var top = drawAreaBounds.MidY - (imageSize.Height / 2);
            if (Configuration.ImageAlignment is Alignment.Start)
            {
                left = drawAreaBounds.Left;
            }
            else if (Configuration.ImageAlignment is Alignment.End)
            {
                left = drawAreaBounds.Right - imageSize.Width;
            }

            if (Configuration.ImageVerticalAlignment is VerticalAlignment.Top)
            {
                top = drawAreaBounds.Top;
            }
            else if (Configuration.ImageVerticalAlignment is VerticalAlignment.Bottom)
            {
                top = drawAreaBounds.Bottom - imageSize.Height;
            }

            return SKRect.Create(left, top, imageSize.Width, imageSize.Height);
        }

        // The AspectFit result is shifted so its edge meets the area's edge for Start, End, Top or
        // Bottom; centred alignment leaves a delta of 0.
        var rect = drawAreaBounds.AspectFit(imageSize);
        float xDelta = 0, yDelta = 0;
        switch (Configuration.ImageAlignment)
        {
            case Alignment.Start:
                xDelta = drawAreaBounds.Left - rect.Left;
                break;
            case Alignment.End:
                xDelta = drawAreaBounds.Right - rect.Right;
                break;
        }

        switch (Configuration.ImageVerticalAlignment)
        {
            case VerticalAlignment.Top:
                yDelta = drawAreaBounds.Top - rect.Top;
                break;
            case VerticalAlignment.Bottom:
                yDelta = drawAreaBounds.Bottom - rect.Bottom;
                break;
        }
        rect.Offset(xDelta, yDelta);
        return rect;
    }

    /// <summary>
    /// Bounds inset on every side by the border thickness: 100x80 with thickness 2 gives 96x76.
    /// </summary>
    private SKRect CleanDrawArea
    {
        get
        {
            var result = Bounds;
            result.Inflate(-Configuration.BorderThickness, -Configuration.BorderThickness);
            return result;
        }
    }
}
