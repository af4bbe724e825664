/*
 * Extension helpers that build Skia text objects: a font from a paint's size and typeface, and a
 * text paint from a text box configuration.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia;

public static class SKFontGenerator
{
    public static SKFont CreateSKFont(this SKPaint paint)
    {
        return new SKFont
        {
            Edging = SKFontEdging.Antialias,
            Size = paint.TextSize,
            Typeface = paint.Typeface
        };
    }

    public static SKPaint CreateSKPaintForText(this ITextBoxConfiguration configuration)
    {
        // Typefaces come from SkiaCache keyed by family, weight, width and slant. Width is always
        // Normal; bold picks Bold or Normal, and italic picks Italic or Upright. A new paint is
        // returned on each call.
        var typeface = SkiaCache.GetTypeface(
            configuration.FamilyName,
            configuration.IsBold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
            SKFontStyleWidth.Normal,
            configuration.IsItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);

        return new SKPaint
        {
            Color = configuration.Color,
            TextSize = configuration.FontSize,
            Typeface = typeface,
            TextAlign = configuration.HorizontalAlignment,
            SubpixelText = true
        };
    }
}
