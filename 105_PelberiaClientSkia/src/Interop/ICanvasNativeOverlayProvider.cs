using SkiaSharp;

namespace Pelberia.Client.Skia.Interop
{
    /// <summary>
    /// Provides access to a native control that acts as an overlay
    /// above a Skia-rendered canvas.
    /// </summary>
    public interface ICanvasNativeOverlayProvider
    {
        /// <summary>
        /// Gets the native control rendered as an overlay above the canvas.
        /// </summary>
        INativeControlProvider NativeOverlay { get; }

        /// <summary>
        /// Gets a value indicating whether the native overlay is currently visible.
        /// </summary>
        bool IsNativeOverlayVisible { get; }

        /// <summary>
        /// Gets the bounds of the native overlay in logical (DIP) coordinates.
        /// </summary>
        SKRect NativeOverlayFrame { get; }

        /// <summary>
        /// Synchronizes canvas state (for example clipping, layout, or hit-test regions)
        /// with the native overlay.
        /// </summary>
        /// <param name="canvas">Skia canvas being synchronized.</param>
        /// <param name="info">Information about the current canvas surface.</param>
        void SyncToCanvas(SKCanvas canvas, SKImageInfo info);

        /// <summary>
        /// Updates the visibility state of the native overlay
        /// and hides it if it is no longer visible on the canvas.
        /// </summary>
        void SyncVisibility();
    }
}
