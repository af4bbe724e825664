using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeTextConfiguration
{
    /// <summary>
    /// Horizontal alignment uses Skia's text alignment type, while vertical alignment uses the
    /// layout type.
    /// </summary>
    SKTextAlign HorizontalAlignment { get; set; }
    Layout.VerticalAlignment VerticalAlignment { get; set; }
    bool IsBold { get; set; }
    bool IsItalic { get; set; }
    bool IsUnderline { get; set; }
    bool IsStroked { get; set; }
    SKColor Color { get; set; }
    string Text { get; set; }
    /// <summary>
    /// This overrides fontsize setting , name is kept for backward compatibility
    /// </summary>
    bool AutoShrinkText { get; set; }
    /// <summary>
    /// FontSize is used only when AutoShrinkText is false.
    /// </summary>
    ushort FontSize { get; set; }
    string FamilyName { get; set; }
}
