/*
 * Text layout helpers for SkiaSharp drawing: measuring, splitting and truncating text, building
 * RichTextKit rich strings, vertical placement, auto-shrinking the font size, a fade-out gradient
 * and per-character typeface fallback. GetTextLines routes wrapped text through SplitLines and
 * single-line text through RemoveNewLines and, optionally, FitTextToBounds. AutoShrink
 * binary-searches font sizes by calling TextFitsInArea, which writes each candidate size into the
 * paint and lays the text out with CreateRichText. Typeface fallback results are kept in a static
 * concurrent cache shared by all callers for the life of the process.
 */
using System.Collections.Concurrent;
using System.Text;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Abstraction;
using SkiaSharp;
using Topten.RichTextKit;
using TextAlignment = Topten.RichTextKit.TextAlignment;

namespace Pelberia.Client.Skia.Utilities;

public static class SkiaTextUtils
{
    public const char LineSeparator = '\n';
    public const string TrimmedTextIndicator = "..";
    public const int MinimumAutoShrinkFontSize = 6;

    /// <summary>
    /// The available width is the bounds width minus left and right padding, and BreakText returns
    /// in trimmedText the leading part of the text that fits in it. When text was cut, the last two
    /// characters of that part are replaced by the indicator: if "Hello wo" fits, the result is
    /// "Hello ..". The replacement counts characters, not measured width.
    /// </summary>
    public static string FitTextToBounds(
        string text,
        SKPaint foregroundPaint,
        SKRect bounds,
        Thickness padding,
        bool includeTrimmedTextIndicator = true)
    {
        // Null, empty and whitespace-only text is returned as is, so null stays null.
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        foregroundPaint.BreakText(text, bounds.Width - (padding.Left + padding.Right), out var visibleText, out var trimmedText);

        if (includeTrimmedTextIndicator
            && text.Length != trimmedText.Length
            && !string.IsNullOrEmpty(trimmedText))
        {
            // Math.Max keeps the range valid when only one character fits: "H" becomes just "..".
            trimmedText = $"{trimmedText[..Math.Max(trimmedText.Length - TrimmedTextIndicator.Length, 0)]}{TrimmedTextIndicator}";
        }

        return trimmedText;
    }

    /// <summary>
    /// Null or empty text measures as 0 without calling MeasureText.
    /// </summary>
    public static float MeasureTextSafe(this SKPaint paint, string text)
    {
        return string.IsNullOrEmpty(text)
            ? 0
            : paint.MeasureText(text);
    }

    /// <summary>
    /// For null or empty text, bounds is left exactly as the caller passed it.
    /// </summary>
    public static float MeasureTextSafe(this SKPaint paint, string text, ref SKRect bounds)
    {
        return string.IsNullOrEmpty(text)
            ? 0
            : paint.MeasureText(text, ref bounds);
    }

    /// <summary>
    /// Null or empty text yields an all-zero rectangle.
    /// </summary>
    public static SKRect MeasureTextSafeToRect(this SKPaint paint, string text)
    {
        var bounds = new SKRect();
        MeasureTextSafe(paint, text, ref bounds);
        return bounds;
    }

    /// <summary>
    /// Builds a temporary font from the paint's typeface (or the default) and size with scale 1 and
    /// no skew; Skia reports Ascent as negative, so Descent minus Ascent is the full glyph height,
    /// and Leading adds the gap between lines.
    /// </summary>
    public static float GetLineHeight(SKPaint paint)
    {
        using var font = new SKFont(
            paint.Typeface ?? SKTypeface.Default,
            paint.TextSize,
            1f,
            0f);

        var metrics = font.Metrics;
        return metrics.Descent - metrics.Ascent + metrics.Leading;
    }

    /// <summary>
    /// Gets the individual lines of text for rendering.
    /// </summary>
    public static string[] GetTextLines(string text, SKSize area, SKPaint paint, bool canTruncate, bool wrapText) =>
        wrapText
            ? SplitLines(text, paint, area.Width)
            : [canTruncate ? FitTextToBounds(RemoveNewLines(text), paint, SKRect.Create(area), new Thickness(0)) : RemoveNewLines(text)];

    /// <summary>
    /// Splits text into lines based on a maximum width, using the specified drawing paint object.
    /// </summary>
    /// <param name="text">The text to be split into lines.</param>
    /// <param name="paint">The drawing paint object used to measure the text.</param>
    /// <param name="maxWidth">The maximum width for each line of text.</param>
    /// <returns>An array of strings representing the lines of text.</returns>
    public static string[] SplitLines(string text, SKPaint paint, float maxWidth)
    {
        // Each '\n'-separated line, with a trailing '\r' removed, is wrapped greedily word by
        // word. A word fits if its width without a trailing space fits, but every placed word adds
        // a space to the running width: with maxWidth 100, space 5 and words of 40, 40 and 20, the
        // width goes 45, then 90, and 90 + 20 = 110 starts a new line. A word wider than maxWidth
        // is not broken and gets a line of its own. Only the last line of each input line is
        // trimmed; earlier lines keep the space after their last word.
        var spaceWidth = paint.MeasureTextSafe(" ");

        return text.Split(LineSeparator)
            .Select(x => x.TrimEnd('\r'))
            .SelectMany(line =>
            {
                var linesList = new List<string>();
                // Consecutive spaces give empty words, which measure 0 but still add a space and
                // its width.
                var words = line.Split([' '], StringSplitOptions.None);
                var currentLine = new StringBuilder();
                var currentWidth = 0f;

                foreach (var w in words)
                {
                    var currentWordWidth = paint.MeasureTextSafe(w);
                    var currentWordWidthWithSpace = currentWordWidth + spaceWidth;
                    var wordWithSpace = $"{w} ";

                    if (currentWidth + currentWordWidth <= maxWidth)
                    {
                        currentLine.Append(wordWithSpace);
                        currentWidth += currentWordWidthWithSpace;
                        continue;
                    }

                    // Skips emitting an empty line when the very first word of a line is already
                    // too wide.
                    if (currentLine.Length > 0)
                    {
                        linesList.Add(currentLine.ToString());
                    }

                    currentLine = new StringBuilder(wordWithSpace);
                    currentWidth = currentWordWidthWithSpace;
                }

                linesList.Add(currentLine.ToString().TrimEnd());
                return linesList.ToArray();
            })
            .ToArray();
    }

    /// <summary>
    /// Carriage returns go first so "\r\n" is handled like "\n"; a newline beside a space collapses
    /// into one space, so "a \nb" becomes "a b" rather than "a  b".
    /// </summary>
    public static string RemoveNewLines(string text)
    {
        return text
            .Replace("\r", string.Empty)
            .Replace(" \n", " ")
            .Replace("\n ", " ")
            .Replace(LineSeparator.ToString(), " ");
    }

    public static RichString CreateRichText(
        string text,
        SKPaint paint,
        SKRect area,
        bool wrapText,
        bool canTruncate,
        SKTextAlign horizontalAlignment,
        bool isStroked,
        bool isUnderline,
        bool isBold,
        bool isItalic)
    {
        // Null text becomes empty; without wrapping, newlines are flattened into spaces and
        // MaxLines below limits layout to one line.
        var textContent = !wrapText
            ? RemoveNewLines(text ?? string.Empty)
            : text ?? string.Empty;

        var richText = new RichString()
            .FontFamily(paint.Typeface?.FamilyName ?? SKTypeface.Default.FamilyName)
            .FontSize(paint.TextSize)
            .TextColor(paint.Color)
            .Alignment(MapTextAlignment(horizontalAlignment))
            .FontWeight(isBold ? 700 : 400)
            .FontItalic(isItalic)
            .BaseDirection(TextDirection.Auto);

        if (isStroked)
        {
            // The outline is a halo in black or white, as picked by ChooseBestContrastColor, at
            // alpha 191 of 255. Its width is a tenth of the font size clamped to 1..4: 8 gives 1,
            // 20 gives 2, 60 gives 4.
            var outlineColor = paint.Color.ChooseBestContrastColor(SKColors.Black, SKColors.White).WithAlpha(191);
            var strokeThickness = Math.Clamp(paint.TextSize / 10, 1f, 4f);

            richText
                .HaloColor(outlineColor)
                .HaloWidth(strokeThickness)
                .HaloBlur(0f);
        }

        if (isUnderline)
        {
            richText.Underline(UnderlineStyle.Gapped);
        }

        // A negative area width is clamped to 0.
        richText.MaxWidth = Math.Max(0, area.Width);
        if (!wrapText)
        {
            richText.MaxLines = 1;
        }

        if (canTruncate)
        {
            richText.EllipsisEnabled = true;
            // MaxHeight is at least one line height, so even an area shorter than a line can still
            // show one ellipsized line.
            richText.MaxHeight = Math.Max(GetLineHeight(paint), area.Height);
        }

        richText.Add(textContent);

        return richText;
    }

    /// <summary>
    /// X is always the area's left edge. When the text is taller than the area, the alignment is
    /// forced to Top so the start of the text stays visible; centering 40 high text in an area with
    /// top 0 and height 100 gives Y = 30.
    /// </summary>
    public static SKPoint CalculateTopLeft(SKRect area, float textHeight, bool textFitsVerticallyIntoArea, VerticalAlignment verticalAlignment)
    {
        var start = new SKPoint { X = area.Left };
        verticalAlignment = textFitsVerticallyIntoArea ? verticalAlignment : VerticalAlignment.Top;

        switch (verticalAlignment)
        {
            case VerticalAlignment.Top:
                start.Y = area.Top;
                break;
            case VerticalAlignment.Center:
                start.Y = area.Top + ((area.Height - textHeight) / 2f);
                break;
            case VerticalAlignment.Bottom:
                start.Y = area.Bottom - textHeight;
                break;
        }

        return start;
    }

    public static void AutoShrink(
        string text,
        SKSize area,
        SKPaint paint,
        int minSize,
        int maxSize,
        bool canWrap,
        bool isStroked,
        bool isUnderline,
        bool isBold,
        bool isItalic)
    {
        // Each probe in TextFitsInArea writes its size into paint, and the final size is written
        // afterwards by the overload below.
        AutoShrink(
            paint,
            minSize,
            maxSize,
            size => TextFitsInArea(text, area, paint, size, canWrap, isStroked, isUnderline, isBold, isItalic));
    }

    public static void AutoShrink(SKPaint paint, int minSize, int maxSize, Func<int, bool> fitsAtSize)
    {
        // The upper bound is the smaller of maxSize and the current size, so this never enlarges
        // the font; the int cast truncates, so 14.7 is searched from 14.
        paint.TextSize = FindLargestFittingTextSize(fitsAtSize, minSize, Math.Min(maxSize, (int)paint.TextSize));
    }

    internal static bool TextFitsInArea(string text, SKSize area, SKPaint paint, int fontSize, bool canWrap, bool isStroked, bool isUnderline, bool isBold, bool isItalic)
    {
        // Mutates the caller's paint as a side effect of probing.
        paint.TextSize = fontSize;
        var richText = CreateRichText(text, paint, new SKRect(0, 0, area.Width, area.Height), canWrap, false, SKTextAlign.Left, isStroked, isUnderline, isBold, isItalic);
        // The text fits only if every character was laid out (nothing dropped by MaxLines) and the
        // measured block lies inside the area; truncation is off, so no ellipsis hides overflow.
        return richText.MeasuredLength >= richText.Length
            && richText.MeasuredHeight <= area.Height
            && richText.MeasuredWidth <= area.Width;
    }

    /// <summary>
    /// Binary search for the largest size that fits, assuming a size fits whenever any larger one
    /// does. When maxSize is below minSize, minSize is returned untested, and minSize is also
    /// returned when nothing fits.
    /// </summary>
    private static int FindLargestFittingTextSize(Func<int, bool> fitsAtSize, int minSize, int maxSize)
    {
        if (maxSize < minSize)
        {
            return minSize;
        }

        if (fitsAtSize(maxSize))
        {
            return maxSize;
        }

        var low = minSize;
        var high = maxSize;

        while (low < high)
        {
            // Rounding mid upward keeps the loop moving: with low 5 and high 6, mid is 6, whereas
            // rounding down would give 5, set low to 5 again and loop forever.
            var mid = (low + high + 1) / 2; // A bit biased to the higher side
            if (fitsAtSize(mid))
            {
                low = mid;
            }
            else
            {
                high = mid - 1;
            }
        }

        return low;
    }

    public static TextAlignment MapTextAlignment(SKTextAlign alignment)
    {
        // Left and any other value map to Left.
        return alignment switch
        {
            SKTextAlign.Right => TextAlignment.Right,
            SKTextAlign.Center => TextAlignment.Center,
            _ => TextAlignment.Left
        };
    }

    /// <summary>
    /// Whitespace characters never trigger a font fallback.
    /// </summary>
    private static readonly HashSet<char> ExcludedFallbackChars = [' ', '\r', '\n', '\t'];
    /// <summary>
    /// Null results from MatchCharacter are cached too, so a codepoint no font covers is not looked
    /// up again.
    /// </summary>
    private static readonly ConcurrentDictionary<FontMatchKey, SKTypeface> FallbackTypefaceCache = new();

    /// <summary>
    /// Horizontal gradient across the text width: fully opaque until 30 units before the end, alpha
    /// 100 at 10 units before the end, transparent at the end. For width 200 the stops are 0, 0.85,
    /// 0.95 and 1; widths under 30 clamp the first stop to 0.
    /// </summary>
    public static SKShader GetFadeOutShader(SKColor color, SKPoint textPosition, SKRect textSize)
    {
        var semiTransparentColor = new SKColor(color.Red, color.Green, color.Blue, 100);
        var transparentColor = new SKColor(color.Red, color.Green, color.Blue, 0);
        var firstHaltCoefficient = Math.Max((textSize.Width - 30) / textSize.Width, 0);
        var secondHaltCoefficient = Math.Max((textSize.Width - 10) / textSize.Width, 0);

        return SKShader.CreateLinearGradient(
            new SKPoint(textPosition.X, textPosition.Y),
            new SKPoint(textPosition.X + textSize.Width, textPosition.Y),
            [color, color, semiTransparentColor, transparentColor],
            [0, firstHaltCoefficient, secondHaltCoefficient, 1],
            SKShaderTileMode.Clamp);
    }

    /// <summary>
    /// Iterates the text and if a codepoint is found that the current font does not support,
    /// it will attempt to find a system font that supports and change the Typeface.
    /// </summary>
    public static void FallbackTypefaceForSpecialChars(string text, SKPaint paint)
    {
        // Null or empty text leaves paint.Typeface unchanged.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        paint.Typeface = FallbackTypefaceForSpecialChars(text, paint.Typeface);
    }

    /// <summary>
    /// Returns the first fallback typeface whose family differs from the current one, so runes
    /// after it are not checked for other fonts.
    /// </summary>
    public static SKTypeface FallbackTypefaceForSpecialChars(string text, SKTypeface typeface)
    {
        if (string.IsNullOrEmpty(text) || typeface == null)
        {
            return typeface;
        }

        foreach (var rune in text.EnumerateRunes())
        {
            // ASCII runes never trigger a fallback. Only BMP runes are compared against the
            // excluded set, so runes beyond U+FFFF are never mistaken for whitespace.
            if (rune.Value > 127 && !(rune.IsBmp && ExcludedFallbackChars.Contains((char)rune.Value)))
            {
                // The key includes weight, width and slant, so bold and regular lookups for the
                // same codepoint are cached separately.
                var key = new FontMatchKey(typeface.FamilyName, typeface.FontStyle.Weight, typeface.FontStyle.Width, typeface.FontStyle.Slant, rune.Value);
                if (!FallbackTypefaceCache.TryGetValue(key, out var fallbackTypeface))
                {
                    fallbackTypeface = SKFontManager.Default.MatchCharacter(typeface.FamilyName, typeface.FontStyle, Array.Empty<string>(), rune.Value);
                    // If two threads miss at once, both query the font manager; TryAdd keeps the
                    // first stored result while the other thread still uses its own.
                    FallbackTypefaceCache.TryAdd(key, fallbackTypeface);
                }

                if (fallbackTypeface != null)
                {
                    var familyName = fallbackTypeface.FamilyName;
                    // A match in the same family means the current font already covers this rune,
                    // so scanning continues.
                    if (!string.Equals(familyName, typeface.FamilyName, StringComparison.Ordinal))
                    {
                        return fallbackTypeface;
                    }
                }
            }
        }

        return typeface;
    }

    /// <summary>
    /// Inner struct key to hold cached attributes.
    /// </summary>
    private readonly record struct FontMatchKey(
        string FamilyName,
        int Weight,
        int Width,
        SKFontStyleSlant Slant,
        int Codepoint);
}
