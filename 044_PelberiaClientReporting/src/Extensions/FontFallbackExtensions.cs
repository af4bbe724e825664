/*
 * Applies a font family to a text style only when SkiaSharp's default font manager lists that
 * family, and otherwise returns the style unchanged.
 */
using QuestPDF.Infrastructure;

using SkiaSharp;

namespace Pelberia.Client.Reporting.Extensions;

public static class FontFallbackExtensions
{
    public static TextStyle TryFontFamily(this TextStyle textStyle, string fontFamily)
    {
        if (!SKFontManager.Default.FontFamilies.Contains(fontFamily))
        {
            return textStyle;
        }

        return textStyle.FontFamily(fontFamily);
    }
}
