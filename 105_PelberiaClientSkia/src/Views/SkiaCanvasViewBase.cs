/*
 * Base for views that draw onto a Skia canvas. It paints an optional background that fills the
 * visible area, throttles redraw requests, and supplies defaults for hit testing and the platform
 * host that derived views override. A generic variant adds a typed view model.
 */
using Pelberia.Client.Skia.Interfaces;
using SkiaSharp;
using Serilog;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System.ComponentModel;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Skia.Views;

public abstract class SkiaCanvasViewBase : View, ISkiaCanvas
{
    private bool _isInvalidated;

    public override bool IsAttached => true;


    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (HasBackground)
        {
            canvas.Clear(SkiaSharp.SKColors.Transparent);

            // The paint is cached under one key and its colour is reassigned on each render, so
            // BackgroundColor changes take effect without a new paint.
            var bkg = RenderCache.GetOrCreateItem<SKPaint>(nameof(BackgroundColor),
                () => { return new SKPaint { Color = BackgroundColor }; });
            bkg.Color = BackgroundColor;
            // The device clip is mapped back through the inverted transform, so the fill covers
            // exactly the visible area in local coordinates. With a scale of 2 and a device clip
            // of 0,0,200,100, the rect is 0,0,100,50.
            SKMatrix totalMatrix = canvas.TotalMatrix;
            totalMatrix = totalMatrix.Invert();
            SKRect clipBounds = totalMatrix.MapRect(canvas.DeviceClipBounds);
            canvas.DrawRect(clipBounds, bkg);
        }
    }

    /// <summary>
    /// Coalesces requests: the first call sets the flag, waits InvalidateThrottleTimeout and then
    /// calls ForceInvalidate once, while calls during the wait return at once. After the await,
    /// work may continue off the calling thread.
    /// </summary>
    public async void InvalidateVisual()
    {
        try
        {
            if (!_isInvalidated)
            {
                _isInvalidated = true;
                await Task.Delay(InvalidateThrottleTimeout).ConfigureAwait(false);
                ForceInvalidate();
                _isInvalidated = false;
            }
        }
        catch (Exception ex)
        {
            // The catch keeps exceptions from escaping this async void method, and resetting the
            // flag keeps later calls from being ignored forever.
            Log.Error(ex, "Error during InvalidateVisual");
            _isInvalidated = false;
        }
    }

    public virtual INativeHost PlatformService => null!;

    public virtual bool IsHitTestOnShape(IShape shape, SKPoint location)
    {
        return false;
    }

    public virtual IShape? GetHitShape(SKPoint location, out ShapePartHit hitPoint)
    {
        hitPoint = ShapePartHit.None;
        return null;
    }

    public virtual SKColor BackgroundColor { get; set; } = SKColors.White;

    public virtual bool HasBackground { get; set; } = true;
}

public class SkiaCanvasViewBase<T> : SkiaCanvasViewBase, ISkiaCanvas<T> where T : INotifyPropertyChanged
{
    public virtual T ViewModel { get; set; }
}
