/*
 * Kinds of text formatting options, from font styles to wrapping and auto-shrink.
 */
namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

public enum TextEditFontStyleKind
{
    Bold,
    Italic,
    Underline,
    Stroked,
    WrapText,
    AutoShrinkText,
}
