using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// Root of the stored document; the subclass sets Version.
/// </summary>
public class TextOverlayModel
{
    /// <summary>
    /// The version of the text overlay persistence.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// The max size of the drawing canvas.
    /// </summary>
    public Size CanvasMaxPoint { get; set; }

    /// <summary>
    /// Indicates if the overlays should be scaled with the player or relatively to the player size.
    /// </summary>
    public bool ScaleWithVideoPlayer { get; set; } = false;

    /// <summary>
    /// The Color of the background for tinting.
    /// </summary>
    public SKColor? BackgroundColor { get; set; }

    /// <summary>
    /// TextOverlay text overlays.
    /// </summary>
    public List<TextOverlayData> TextOverlays { get; set; } = new();

    /// <summary>
    /// The data as they were in the legacy format (excluding supported features).
    /// </summary>
    public List<GraphicsElement> LegacyData { get; set; } = new();

    /// <summary>
    /// Replaces fonts in the shapes with the client known font if needed.
    /// </summary>
    public void ReplaceFontIfNeeded()
    {
        // Throws NullReferenceException when an overlay has no Data.
        TextOverlays.Select(x => x.Data.ShapeConfiguration)
                    .OfType<IShapeTextConfiguration>()
                    .ForEach(ShapeTextConfigurationFontReplacer.ReplaceFontIfNeeded);
    }

    /// <summary>
    /// Read the active mode in individual text over lays.
    /// </summary>
    public void ReadTimingMode()
    {
        // Only configurations that implement ITextOverlayShapeConfiguration take part; others are
        // skipped.
        TextOverlays.Select(x => x.Data.ShapeConfiguration)
                    .OfType<ITextOverlayShapeConfiguration>()
                    .ForEach(x => { x.ReadTimingModeFromProperties(); });
    }
}
