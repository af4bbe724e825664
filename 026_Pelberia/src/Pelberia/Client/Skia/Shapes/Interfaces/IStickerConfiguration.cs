using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Stickers take a border but declare no fill interface; StickerType chooses among three animation
/// styles, one of them none.
/// </summary>
public interface IStickerConfiguration : ITextOverlayShapeConfiguration,
                                         IRotatableRectangleBaseConfiguration,
                                         IShapeConfigurationWithBorder
{
    /// <summary>
    /// Gets or sets the SVG animation path for the sticker.
    /// </summary>
    string SvgPath { get; set; }

    /// <summary>
    /// Gets or sets the type of sticker animation (NO_ANIMATION, UP_DOWN_FADE, LEFT_RIGHT_FADE).
    /// </summary>
    StickerTypes StickerType { get; set; }
}
