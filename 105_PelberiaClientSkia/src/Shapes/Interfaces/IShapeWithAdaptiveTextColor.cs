using Pelberia.Client.Skia.Shapes.Abstraction;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Both methods return null when no change to the text color is needed.
/// </summary>
public interface IShapeWithAdaptiveTextColor : IShape
{
    /// <summary>
    /// Returns suggested text color based on canvas background color, this is used by designboard in case shape is fully transparent, to determine color contrast to background (ON transparency)
    /// </summary>
    /// <param name="canvasBackgroundColor"></param>
    /// <returns></returns>
    SKColor? GetTextColorAdaptedToFill(SKColor canvasBackgroundColor, SKColor textColorOption1, SKColor textColorOption2);
    /// <summary>
    /// This picks whichever of the two options contrasts better with the outline shown over the
    /// canvas background.
    /// </summary>
    SKColor? GetTextColorAdaptedToOutline(SKColor canvasBackgroundColor, SKColor textColorOption1, SKColor textColorOption2);
}
