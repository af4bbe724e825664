/*
 * Holds the shared SkiaSharp colors and paints the slider is drawn with, as static members that
 * the static constructor fills with fixed hex colors before first use. Accept later replaces part
 * of them with paints built from a Theme's color entries, found by key through the two private
 * lookup helpers, while the rest keep their startup values. Each assignment creates a new SKPaint,
 * so code that reads the properties at draw time sees a theme change and code that kept an older
 * paint does not. FlagBackgroundAnimation builds a new gradient paint on every call.
 */
using System.Linq;
using Pelberia.Themes;

namespace Pelberia.Client.Controls.Slider;

using SkiaSharp;

public static class Styles
{
    /// <summary>
    /// Stroke width of both the active and inactive bar paints, in the static constructor and in
    /// Accept alike.
    /// </summary>
    private const int SlidebarLineWidth = 5;

    /// <summary>
    /// Public mutable fields: Accept overwrites ColorActive, while within this class only the
    /// static constructor sets ColorCondense.
    /// </summary>
    public static SKColor ColorActive;
    public static SKColor ColorCondense;

    /// <summary>
    /// Runs once before any member of Styles is first used, so every paint has a value even if
    /// Accept is never called.
    /// </summary>
    static Styles()
    {
        var colorActive = SKColor.Parse("B1B1B1");
        var colorInactive = SKColor.Parse("3B3B3B");
        var colorInactiveLabel = SKColor.Parse("3F3F3F");
        // The chained assignment stores the color in the public field and in the local that the
        // condense text and outline paints below use.
        var colorCondense = ColorCondense = SKColor.Parse("FCDB03");
        var colorCondenseDisabled = SKColor.Parse("535353");

        ColorActive = colorActive;
        LabelTextPaint = new SKPaint
        {
            Color = colorActive,
            TextSize = 14,
            Typeface = SKTypeface.FromFamilyName("Arial")
        };
        LabelDisabledTextPaint = new SKPaint
        {
            Color = colorInactiveLabel,
            TextSize = 14,
            Typeface = SKTypeface.FromFamilyName("Arial")
        };
        FlagTextPaint = new SKPaint
        {
            Color = colorActive,
            TextSize = 11,
            Typeface = SKTypeface.FromFamilyName("Arial")
        };
        FlagCondenseTextPaint = new SKPaint
        {
            Color = colorCondense,
            TextSize = 11,
            Typeface = SKTypeface.FromFamilyName("Arial")
        };
        FlagDisabledTextPaint = new SKPaint
        {
            Color = colorCondenseDisabled,
            TextSize = 11,
            Typeface = SKTypeface.FromFamilyName("Arial")
        };
        FlagCutHeadOutlinePaint = new SKPaint
        {
            Color = SKColors.IndianRed,
            IsStroke = true,
            StrokeWidth = 1,
            IsAntialias = true
        };
        FlagTrimHeadOutlinePaint = new SKPaint
        {
            Color = colorActive,
            IsStroke = true,
            StrokeWidth = 1,
            IsAntialias = true
        };
        // The two condense outline paints and FlagDisabledTextPaint are get-only properties, so
        // only this constructor can set them and Accept cannot retheme them.
        FlagCondenseHeadOutlinePaint = new SKPaint
        {
            Color = colorCondense,
            IsStroke = true,
            StrokeWidth = 1,
            IsAntialias = false
        };
        FlagDisabledCondenseHeadOutlinePaint = new SKPaint
        {
            Color = colorCondenseDisabled,
            IsStroke = true,
            StrokeWidth = 1,
            IsAntialias = false
        };


        FlagMeasureHeadOutlinePaint = new SKPaint
        {
            Color = SKColors.DodgerBlue,
            IsStroke = true,
            StrokeWidth = 1,
            IsAntialias = true
        };
        FlagBackgroundPaintDragging = new SKPaint
        {
            Color = SKColor.Parse("191919")
        };
        FlagBackgroundPaintHover = new SKPaint
        {
            Color = SKColor.Parse("424242")
        };
        FlagBackgroundPaint = new SKPaint
        {
            Color = SKColor.Parse("323232")
        };
        FlagStemPaint = new SKPaint
        {
            Color = colorActive
        };
        FrameMarkerPaint = new SKPaint
        {
            Color = colorActive,
            StrokeWidth = 1,
        };
        FrameMarkerHoverPaint = new SKPaint
        {
            Color = SKColors.White,
            StrokeWidth = 1,
        };
        SliderPaintDashed = new SKPaint
        {
            Color = colorInactive,
            PathEffect = SKPathEffect.CreateDash([3, 1], 0),
            StrokeWidth = 1.5f
        };
        SliderPaintClip = new SKPaint
        {
            Color = SKColors.White,
            StrokeWidth = 2
        };
        SliderThumbPaintDragging = new SKPaint
        {
            Color = SKColor.Parse("C2D2EC"),
            IsAntialias = true
        };
        SliderPaintInactive = new SKPaint
        {
            Color = SKColor.Parse("4B4B4B"),
            StrokeWidth = SlidebarLineWidth
        };
        SliderPaintActive = new SKPaint
        {
            Color = SKColor.Parse("88A7DA"),
            StrokeWidth = SlidebarLineWidth,
            IsAntialias = true
        };
        Background = SKColors.Black;
    }

    /// <summary>
    /// Replaces the paints listed here; the disabled, condense, cut and measure paints, the frame
    /// marker paints and SliderPaintClip keep their constructor values. A missing key throws, and
    /// because the assignments run in sequence, a failure partway leaves the earlier ones already
    /// applied.
    /// </summary>
    public static void Accept(Theme theme)
    {
        // Must come first: the trim outline, stem and active bar paints below read ColorActive.
        ColorActive = GetThemeColor(theme, "S7");
        LabelTextPaint = new SKPaint
        {
            Color = GetThemeSecondaryColor(theme, "P10", "T1"),
            TextSize = 14,
            Typeface = SKTypeface.FromFamilyName("Arial")
        };
        FlagTextPaint = new SKPaint
        {
            Color = GetThemeSecondaryColor(theme, "P10", "T1"),
            TextSize = 11,
            Typeface = SKTypeface.FromFamilyName("Arial")
        };
        FlagTrimHeadOutlinePaint = new SKPaint
        {
            Color = ColorActive,
            IsStroke = true,
            StrokeWidth = 1,
            IsAntialias = true
        };
        // Resting and dragging backgrounds both take entry P8, so after Accept only hover (P9)
        // looks different.
        FlagBackgroundPaintDragging = new SKPaint
        {
            Color = GetThemeColor(theme, "P8")
        };
        FlagBackgroundPaintHover = new SKPaint
        {
            Color = GetThemeColor(theme, "P9")
        };
        FlagBackgroundPaint = new SKPaint
        {
            Color = GetThemeColor(theme, "P8")
        };
        FlagStemPaint = new SKPaint
        {
            Color = ColorActive
        };
        SliderPaintDashed = new SKPaint
        {
            Color = GetThemeSecondaryColor(theme, "P10", "T1"),
            PathEffect = SKPathEffect.CreateDash([3, 1], 0)
        };
        SliderThumbPaintDragging = new SKPaint
        {
            Color = GetThemeColor(theme, "P4"),
            IsAntialias = true
        };
        SliderPaintInactive = new SKPaint
        {
            Color = GetThemeColor(theme, "P8"),
            StrokeWidth = SlidebarLineWidth
        };
        SliderPaintActive = new SKPaint
        {
            Color = ColorActive,
            StrokeWidth = SlidebarLineWidth,
            IsAntialias = true
        };
        Background = GetThemeColor(theme, "P10");
    }

    /// <summary>
    /// Takes the first PrimaryColors entry whose Key equals key and parses its Value; First throws
    /// InvalidOperationException when nothing matches, and SKColor.Parse throws on text it cannot
    /// read as a color.
    /// </summary>
    static SKColor GetThemeColor(Theme theme, string key)
    {
        return SKColor.Parse(theme.PrimaryColors.First(x => x.Key == key).Value);
    }

    /// <summary>
    /// Does the same lookup one level deeper, taking the subkey entry from the matched entry's
    /// Secondary list.
    /// </summary>
    static SKColor GetThemeSecondaryColor(Theme theme, string key, string subkey)
    {
        return SKColor.Parse(theme.PrimaryColors.First(x => x.Key == key).Secondary.First(x => x.Key == subkey).Value);
    }

    public static SKPaint SliderPaintActive { get; private set; }
    public static SKPaint SliderPaintInactive { get; private set; }
    public static SKPaint SliderThumbPaintDragging { get; private set; }
    public static SKPaint SliderPaintDashed { get; private set; }
    public static SKPaint SliderPaintClip { get; private set; }

    public static SKPaint FlagStemPaint { get; private set; }
    public static SKPaint FlagBackgroundPaint { get; private set; }
    public static SKPaint FlagBackgroundPaintHover { get; private set; }
    public static SKPaint FlagBackgroundPaintDragging { get; private set; }
    public static SKPaint FlagTrimHeadOutlinePaint { get; private set; }
    public static SKPaint FlagCondenseHeadOutlinePaint { get; }
    public static SKPaint FlagDisabledCondenseHeadOutlinePaint { get; }
    public static SKPaint FlagCutHeadOutlinePaint { get; private set; }
    public static SKPaint FlagMeasureHeadOutlinePaint { get; private set; }
    public static SKPaint FlagTextPaint { get; private set; }
    public static SKPaint FlagCondenseTextPaint { get; private set; }
    public static SKPaint FlagDisabledTextPaint { get; }

    public static SKPaint LabelTextPaint { get; private set; }
    public static SKPaint LabelDisabledTextPaint { get; private set; }

    public static SKColor Background { get; set; }

    public static SKPaint FrameMarkerPaint { get; private set; }
    public static SKPaint FrameMarkerHoverPaint { get; private set; }

    /// <summary>
    /// Builds a horizontal gradient over rect with one highlight stop among plain stops, placed by
    /// animStep; colorPos is null, so the stops are spaced evenly. animStep must lie in -10..10,
    /// because outside that range one count goes negative and Enumerable.Repeat throws.
    /// </summary>
    public static SKPaint FlagBackgroundAnimation(SKRect rect, int animStep)
    {
        var colorInactive = SKColor.Parse("323232");
        var colorActive = SKColors.LightBlue;
        // For animStep 3 this gives 3 plain stops, the highlight, then 7 plain, which is 11 stops
        // with the highlight at 3/10 of the width. For -3 the counts are 7 and 3, so it sits at
        // 7/10, and for 0 they are 10 and 0, so it sits at the right edge.
        var leftCount = animStep > 0 ? animStep : 10 + animStep;
        var rightCount = animStep > 0 ? 10 - animStep : -animStep;
        List<SKColor> colors =
        [
            ..Enumerable.Repeat(colorInactive, leftCount)
        ];
        // At 10 or -10 the highlight is left out, leaving ten plain stops and a uniform
        // background.
        if (Math.Abs(animStep) < 10)
        {
            colors.Add(colorActive);
        }

        colors.AddRange(Enumerable.Repeat(colorInactive, rightCount));
        // Both points lie on the top edge, so the color changes only horizontally; Clamp repeats
        // the end colors outside the rect.
        return new SKPaint()
        {
            Shader = SKShader.CreateLinearGradient(
                new SKPoint(rect.Left, rect.Top),
                new SKPoint(rect.Right, rect.Top),
                colors.ToArray(),
                colorPos: null,
                SKShaderTileMode.Clamp)
        };
    }
}
