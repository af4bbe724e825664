namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

/// <summary>
/// Defines the context-specific menu types for different shape/overlay editing operations.
/// </summary>
public enum MenuKind
{
    /// <summary>
    /// Text overlay editing operations menu (font, size, formatting).
    /// </summary>
    Text,

    /// <summary>
    /// Rectangle shape editing operations menu (fill, border, corner radius).
    /// </summary>
    Rectangle,

    /// <summary>
    /// Circle, Line and Arrow hold ordinals 2 to 4; inserting members shifts every later value.
    /// </summary>
    Circle,
    Line,
    Arrow,

    /// <summary>
    /// General shape editing operations menu (fill, border properties).
    /// </summary>
    FreeHand,

    /// <summary>
    /// Image overlay editing operations menu (crop, opacity, border).
    /// </summary>
    Image,

    /// <summary>
    /// Shape type selection menu for creating new shapes.
    /// </summary>
    ShapeSelection,

    /// <summary>
    /// Comprehensive editing menu showing ALL properties (Stroke/Fill + Border + CornerRadius)
    /// </summary>
    AllProperties,

    /// <summary>
    /// Enhanced FreeHand drawing operations menu. Uses SketchFlow 2, Style picker, Border, Fill.
    /// </summary>
    FreeHandLive,

    /// <summary>
    /// Sticker, Spotlight, Angle and Region follow FreeHandLive as ordinals 10 to 13, so new kinds
    /// belong after Region.
    /// </summary>
    Sticker,
    Spotlight,
    Angle,
    Region,

    /// <summary>
    /// Property menus (text, outline, colours, layout, timing) and the line, area and scribble tools.
    /// </summary>
    TextProperties,
    Outline,
    Colors,
    Layout,
    Timing,
    LineType,
    Area,
    Scribble,
}
