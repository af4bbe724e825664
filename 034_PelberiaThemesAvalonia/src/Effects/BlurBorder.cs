using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using SkiaSharp;

namespace Pelberia.Themes.Avalonia.Effects;

/// <summary>
/// Draws desaturation and/or blur over its own area after the child renders; with ImageEffect.None
/// it draws nothing extra.
/// </summary>
public class BlurBorder : Decorator
{
    public static readonly StyledProperty<ImageEffect> CustomEffectProperty =
        AvaloniaProperty.Register<BlurBorder, ImageEffect>(nameof(CustomEffect), ImageEffect.None);

    public ImageEffect CustomEffect
    {
        get => GetValue(CustomEffectProperty);
        set => SetValue(CustomEffectProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        // Child content renders first so the effect applies on top of it.
        base.Render(context);

        var op = TryCreateCustomDrawOperation();
        if (op != null)
        {
            context.Custom(op);
        }
    }

    internal CustomDrawOp? TryCreateCustomDrawOperationForTesting()
    {
        return (CustomDrawOp?)TryCreateCustomDrawOperation();
    }

    internal ICustomDrawOperation? TryCreateCustomDrawOperation()
    {
        if (CustomEffect == ImageEffect.None)
            return null;

        // Bounds are captured now, while RenderSkia reads Owner.Bounds again at draw time.
        return new CustomDrawOp(Bounds)
        {
            Owner = this,
            CustomEffect = CustomEffect
        };
    }

    internal sealed class CustomDrawOp : ICustomDrawOperation
    {
        public CustomDrawOp(Rect bounds)
        {
            Bounds = bounds;
        }

        public ImageEffect CustomEffect { get; init; }

        public Rect Bounds { get; }
        public BlurBorder? Owner { get; init; }

        public bool HitTest(Point p)
        {
            // Overlay must not intercept pointer input.
            return false; // no hit testing for this decorator
        }

        public bool Equals(ICustomDrawOperation? other)
        {
            // Never equal, so the scene always re-renders the operation instead of reusing a
            // previous one.
            return false;
        }

        public void Render(ImmediateDrawingContext context)
        {
            if (Owner == null)
                return;

            // Effects need direct Skia access; on a non-Skia backend the overlay is skipped.
            var skiaFeature = context.TryGetFeature<ISkiaSharpApiLeaseFeature>();
            if (skiaFeature == null)
                return;

            using var lease = skiaFeature.Lease();
            RenderSkia(lease.SkCanvas, lease.SkSurface);
        }

        internal void RenderSkia(SKCanvas canvas, SKSurface surface)
        {
            if (Owner == null)
                return;

            var elementBounds = Owner.Bounds;
            // Drawn in local coordinates from the origin; the canvas transform places it on
            // screen.
            var rect = new SKRect(0, 0, (float)elementBounds.Width, (float)elementBounds.Height);

            // Desaturation runs before blur, so the blurred snapshot is already gray.
            if (CustomEffect.HasFlag(ImageEffect.Desaturation))
                RenderDesaturation(canvas, rect);

            if (CustomEffect.HasFlag(ImageEffect.SaturationFade))
                RenderSaturationFade(canvas, rect);

            if (CustomEffect.HasFlag(ImageEffect.Blur))
                RenderBlur(canvas, surface, rect);
        }

        private static void RenderDesaturation(SKCanvas canvas, SKRect rect)
        {
            using var paint = new SKPaint();
            // Color blend with black strips hue and saturation, then saturation with gray keeps
            // the result gray while preserving brightness.
            paint.BlendMode = SKBlendMode.Color;
            paint.Color = SKColors.Black;
            canvas.DrawRect(rect, paint);
            paint.BlendMode = SKBlendMode.Saturation;
            paint.Color = SKColors.Gray;
            canvas.DrawRect(rect, paint);
        }

        /// <summary>
        /// Takes the colours half way to gray (color blend with half-transparent black) and dims them a little.
        /// </summary>
        private static void RenderSaturationFade(SKCanvas canvas, SKRect rect)
        {
            using var paint = new SKPaint();
            paint.BlendMode = SKBlendMode.Color;
            paint.Color = SKColors.Black.WithAlpha(128);
            canvas.DrawRect(rect, paint);
            paint.BlendMode = SKBlendMode.SrcOver;
            paint.Color = SKColors.Black.WithAlpha(48);
            canvas.DrawRect(rect, paint);
        }

        private static void RenderBlur(SKCanvas canvas, SKSurface surface, SKRect rect)
        {
            // Snapshot works in device pixels, so the local rect is mapped through the current
            // transform first.
            var device = canvas.TotalMatrix.MapRect(rect);
            var deviceIRect = AvaloniaExtensions.ToSKRectI(device);

            // Copies what is already on the surface under this element and draws it back blurred
            // with sigma 2.
            using var backdropImage = surface.Snapshot(deviceIRect);
            using var paint = new SKPaint();
            paint.ImageFilter = SKImageFilter.CreateBlur(2, 2);
            canvas.DrawImage(backdropImage, rect, SKSamplingOptions.Default, paint);
        }

        public void Dispose() { }
    }
}
