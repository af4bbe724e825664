/*
 * Static palette and typefaces for the timeline controls. Most colours are looked up by key
 * through SkiaThemeTarget.GetColor, and the rest are fixed SKColor values. Every field is static
 * readonly, so each value is read once when the class is initialized; later changes to what
 * GetColor returns do not reach these fields. Brushes are shared instances, so changing a property
 * such as Opacity on one affects every view that draws with it.
 */
using System.Runtime.CompilerServices;
using SkiaSharp;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Themes.Skia;

namespace Pelberia.Client.Controls.Timeline.Styles;

public static class TimelineStyles
{
    /// <summary>
    /// The one family name behind all four typefaces below.
    /// </summary>
    private const string MainTypefaceFamilyName = "Arial";

    // Heights of the time scale's tick lines: multi-second ticks, then minute ticks.
    public const float SecsTickHeight = 4;
    public const float MinsTickHeight = 8;

    /// <summary>
    /// Must stay declared above MediaIndicatorInvalidPaint and MediaIndicatorDefaultPaint. Static
    /// initializers run in text order, and moved below them, those brushes would wrap a default,
    /// uninitialized colour.
    /// </summary>
    public static readonly SKColor MainBackground = SkiaThemeTarget.GetColor("P10");

    /// <summary>
    /// Uses the same theme key as MainBackground but is a separate field, so the two can be changed
    /// independently.
    /// </summary>
    public static readonly SKColor TooltipSubstituteForTransparent = SkiaThemeTarget.GetColor("P10");

    /// <summary>
    /// Foregrounds for the order icons of matrix columns, chosen by column hover and icon hover or
    /// selection state.
    /// </summary>
    public static readonly ColorBrush ActiveForeground = GetBrush("P10T2");
    public static readonly ColorBrush HoveredColumnUnhoveredIconForeground = GetBrush("S9T2");
    public static readonly ColorBrush HoveredColumnHoveredIconForeground = GetBrush("S5T2");
    public static readonly ColorBrush HoveredColumnSelectedIconForeground = GetBrush("S5T1");
    public static readonly ColorBrush UnhoveredColumnSelectedIconForeground = GetBrush("P7T1");
    public static readonly ColorBrush HoveredForeground = GetBrush("P8T2");
    /// <summary>
    /// Foreground and background pairs for row numbers in the hovered, selected and
    /// inactive-selection states.
    /// </summary>
    public static readonly ColorBrush NumberHoveredForeground = GetBrush("P9T2");
    public static readonly ColorBrush NumberHoveredBackground = GetBrush("P9");
    public static readonly ColorBrush NumberSelectedForeground = GetBrush("S8T2");
    public static readonly ColorBrush NumberSelectedBackground = GetBrush("S8");
    public static readonly ColorBrush NumberInactiveSelectionForeground = GetBrush("P8T2");
    public static readonly ColorBrush NumberInactiveSelectionBackground = GetBrush("P8");


    /// <summary>
    /// Row backgrounds for the active, selected, inactive-selected, hovered and hovered-selected
    /// states, with matching foregrounds where a state needs one.
    /// </summary>
    public static readonly ColorBrush ActiveRowPaint = GetBrush("P10");
    public static readonly ColorBrush ActiveRowDarkPaint= GetBrush("P11");
    public static readonly ColorBrush SelectedRowPaint = GetBrush("S7");
    public static readonly ColorBrush SelectedForeground = GetBrush("S7T2");
    public static readonly ColorBrush InactiveSelectedRowPaint = GetBrush("P7");
    public static readonly ColorBrush InactiveSelectedRowForeground = GetBrush("P7T2");
    public static readonly ColorBrush HoveredRowPaint = GetBrush("P8");
    public static readonly ColorBrush HoveredSelectedRowPaint = GetBrush("S8");

    public static readonly ColorBrush DropIndicatorBrush = GetBrush("H8");


    /// <summary>
    /// Each typeface is created once here and held for the life of the process.
    /// </summary>
    public static readonly SKTypeface MainTypeface = SKTypeface.FromFamilyName(MainTypefaceFamilyName);

    public static readonly SKTypeface MainTypefaceBold = SKTypeface.FromFamilyName(MainTypefaceFamilyName, SKFontStyle.Bold);

    public static readonly SKTypeface MainTypefaceItalic = SKTypeface.FromFamilyName(MainTypefaceFamilyName, SKFontStyle.Italic);

    public static readonly SKTypeface MainTypefaceBoldItalic =
        SKTypeface.FromFamilyName(MainTypefaceFamilyName, SKFontStyle.BoldItalic);

    public static readonly SKColor GridLinesColor = SkiaThemeTarget.GetColor("P6");

    public static readonly ColorBrush TimeBarFontBrush = GetBrush("P10T2");

    public static readonly ColorBrush TimeBarQuarterFontBrush = GetBrush("H7");

    /// <summary>
    /// Both this brush and MediaIndicatorDefaultPaint paint the main background colour, so an
    /// invalid media state looks the same as the default state.
    /// </summary>
    public static readonly ColorBrush MediaIndicatorInvalidPaint = new ColorBrush(MainBackground);

    public static readonly ColorBrush MediaIndicatorLivePaint = new ColorBrush(SKColors.Red);

    public static readonly ColorBrush MediaIndicatorCompletedPaint = new ColorBrush(SKColors.Green);

    public static readonly ColorBrush MediaIndicatorDefaultPaint = new ColorBrush(MainBackground);

    /// <summary>
    /// Black overlay drawn with its brush Opacity set to 127.
    /// </summary>
    public static readonly ColorBrush LiveBufferOverlayColor = new ColorBrush(new SKColor(0, 0, 0))
    {
        Opacity = 127
    };

    public static readonly SKColor RectangularSelectionStrokeColor = SKColors.Gray;

    /// <summary>
    /// Gray at alpha 32 out of 255, a faint fill under the rectangular selection's stroke.
    /// </summary>
    public static readonly SKColor RectangularSelectionFillColor = SKColors.Gray.WithAlpha(32);

    public static readonly ColorBrush LiveBufferForegroundColor = GetBrush("I2");

    public static readonly ColorBrush TooltipBackground = GetBrush("P11");

    /// <summary>
    /// Text sizes are plain ints: 10 for tooltip titles and 9 for tooltip content.
    /// </summary>
    public static readonly int TooltipTitleSize = 10;

    public static readonly ColorBrush IncidentTitleDarkForeground = GetBrush("P5T2");
    public static readonly ColorBrush IncidentTitleLightForeground = GetBrush("P7T1");
    public static readonly ColorBrush IncidentTitleDisabledForeground = GetBrush("P10T2");


    public static readonly int TooltipContentTextSize = 9;

    public static readonly ColorBrush TooltipContentForeground = GetBrush("P11T1");

    public static readonly ColorBrush TooltipTagBoxForeground = GetBrush("P6T2");

    public static readonly ColorBrush TooltipTagBoxBackground = GetBrush("P6");

    public static readonly ColorBrush HotKeyBoxBackground = GetBrush("P10");

    public static readonly ColorBrush HotKeyBoxBorder = new ColorBrush(SKColors.Gray);

    public static readonly SKColor TooltipBorderColor = SkiaThemeTarget.GetColor("P7");

    public static readonly SKColor UndefinedEventColor = SKColors.Green;

    public static readonly SKColor SlideColor = SKColor.Parse("#363A40");

    public static readonly SKColor DownloadedIntervalColor = SKColor.Parse("#3374BA");

    public static readonly SKColor OriginalVideoIntervalColor = SKColor.Parse("#C6C022");

    /// <summary>
    /// Holds the same colour as OriginalVideoIntervalColor but is a separate field.
    /// </summary>
    public static readonly SKColor NotPresentRemotelyDownloadedColor = SKColor.Parse("#C6C022");

    public static readonly SKColor NotPresentRemotelyNotStartedColor = SKColor.Parse("#8a8617");

    public static readonly SKColor ClipFlagColor = SKColors.Yellow;

    /// <summary>
    /// Fully transparent (alpha 0) white.
    /// </summary>
    public static readonly SKColor Transparent = new SKColor(255, 255, 255, 0);

    /// <summary>
    /// Holds the same colour as NotPresentRemotelyNotStartedColor.
    /// </summary>
    public static readonly SKColor DefaultTooltipTagBackground = SKColor.Parse("#8a8617");

    /// <summary>
    /// Wraps the theme colour in a new ColorBrush on every call. Fields that share a key, such as
    /// ActiveRowPaint and HotKeyBoxBackground, still get distinct brush instances.
    /// </summary>
    private static ColorBrush GetBrush(string colorKey)
    {
        return new ColorBrush(SkiaThemeTarget.GetColor(colorKey));
    }
}
