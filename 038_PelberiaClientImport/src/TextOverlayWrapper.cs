/*
 * Exposes a persisted overlay model to the visitor pipeline. Accept first visits the wrapper
 * itself as canvas info, then visits each stored overlay element with its parsed id, type, shape
 * configuration and bounds.
 */
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;
using Newtonsoft.Json.Linq;
using SkiaSharp;

namespace Pelberia.Client.Import;

/// <summary>
/// Adapts persisted <see cref="TextOverlayModelV2" /> data to the overlay visitor pipeline.
/// </summary>
public class TextOverlayWrapper(TextOverlayModelV2 overlay) : ITextOverlayElement, ITextOverlayCanvasInfo
{
    public void Accept(ITextOverlayElementVisitor visitor)
    {
        visitor.Visit(this, null!);
        foreach (var overlayElement in overlay.TextOverlays)
        {
            // Guid.Parse throws on an id that is not a valid GUID, which ends the walk before the
            // remaining elements.
            visitor.Visit(Guid.Parse(overlayElement.Data.Id), overlayElement.Data.Type, overlayElement.Data.ShapeConfiguration,
                overlayElement.Data.Bounds, null!);
        }
    }

    public SKSize CanvasMaxPoint => (SKSize)overlay.CanvasMaxPoint;
    public bool ScaleWithVideoPlayer => overlay.ScaleWithVideoPlayer;

    /// <summary>
    /// A missing background color reads as transparent.
    /// </summary>
    public SKColor BackgroundColor => overlay.BackgroundColor ?? SKColors.Transparent;
}
