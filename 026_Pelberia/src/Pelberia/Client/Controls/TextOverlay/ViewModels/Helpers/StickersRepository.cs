/*
 * Supplies the fixed sticker catalog, mapping each sticker type to SVG path data, a fill color and
 * a display name. Every path is framed by M0,0 and M40,40 moves so each sticker spans a 40x40 box.
 * Player stickers are generated when the type initializes: the label text is rendered with
 * SkiaSharp's default typeface, optionally cut out of a ring, and re-serialized with rounded
 * numbers. The ball and cone stickers use fixed paths.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.RegularExpressions;
using Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;

public static partial class StickersRepository
{
    private const string BasketballPath = """M0,0 M19.5 0C8.7 0 0 8.7 0 19.5c0 1.2.1 2.5.3 3.6l-.1.1c0 0 .1.1.1.1 1.8 8.9 9.7 15.6 19.1 15.6 10.7 0 19.5-8.7 19.5-19.5S30.2 0 19.5 0ZM36 12.6c-0 6.3-5.7 7.7-8 7.9 2-6.8 1.4-13.3 1-16.3 3.1 2 5.6 4.9 7 8.3ZM27.3 3.3c.3 1.7 1.6 9.3-.8 17.2-4.6-1.2-5.2-4.5-6.1-9.1-.6-3.1-1.2-6.5-3.3-9.7.8-.1 1.6-.2 2.4-.2 2.8 0 5.5.6 7.8 1.8ZM15.4 2c2.2 3.1 2.9 6.6 3.5 9.7.9 4.5 1.7 8.7 7.1 10.2-.4 1.1-.9 2.2-1.4 3.3C13.3 19.8 6.4 11 4.9 9c2.5-3.5 6.2-6 10.5-7ZM4 10.4c2.1 2.7 9 10.9 19.8 16.2-.4.7-.9 1.4-1.4 2.1-3-1.5-5.7-1.7-8.4-1.9-3.7-.3-7.6-.6-12.2-4.3-.2-1-.3-2-.3-3 0-3.3.9-6.4 2.5-9.1ZM2.3 24.7c4.3 2.9 8 3.2 11.5 3.5 2.6.2 5 .4 7.6 1.6-2.1 2.4-4.8 4.6-8.3 6.4C8 34.3 4 30 2.3 24.7Zm12.8 12.1c3.2-1.8 5.7-3.9 7.6-6.3.8.5 2.4 1.5 2.8 3 .2.9 0 1.9-.7 2.9-1.7.6-3.6.9-5.5.9-1.5-0-2.9-.2-4.3-.5ZM27.1 35.7c.3-.8.3-1.7.1-2.5-.5-1.9-2.3-3.2-3.4-3.8.5-.7 1-1.4 1.4-2.1 2.7 1.2 5.6 2.2 8.7 2.9-1.8 2.4-4.1 4.3-6.8 5.6Zm7.7-6.9c-3.2-.7-6.1-1.7-8.9-2.9.6-1.2 1.2-2.5 1.6-3.7 1.3-.1 5.1-.6 7.6-3.2.9-.9 1.5-1.9 1.9-3 .2 1.1.4 2.3.4 3.5-0 3.4-1 6.6-2.6 9.3Z M40,40""";
    private const string ConePath = """M0,0 M20 0c-2.4-.2-4 2-4.4 4.1-1.9 6-3.5 12.1-5.3 18.1C7.2 23.5 4.1 24.6 1 26c-2 1.5-.5 4.3 1.6 4.7 5.7 3 11.3 6.1 17 9.1 2 .5 3.5-1.3 5.2-2 4.8-2.7 9.6-5.3 14.4-8.1 1.5-1.2.7-3.9-1.2-4.1-2.8-.8-5.6-1.7-8.4-2.5-1.9-6.7-3.8-13.4-5.8-20C23.2 1.5 21.9-.1 20 0Zm-.2 1.4c2.5.2 2.8 3.2 3.5 5.1 1.5 5.2 3.1 10.3 4.7 15.4 1 2 .7 5-2 5.6-3.2 1.1-6.6 1.1-9.9.5-1.7-.5-4-.9-4.6-2.8-.4-1.6.5-3.1.8-4.7C13.9 15 15.4 9.6 17 4.2c.5-1.2 1.2-2.8 2.8-2.8ZM9.8 24c-.8 2.3 1.8 4.5 4 5 4.3 1.2 9 1.2 13.2-.5 1.9-.4 2.6-3 3.3-3.7 1.5.6 4.3 1 4.9 1.7-4.9 3-9.8 6-14.7 8.9-5.5-3-10.9-6.1-16.4-9.1C6 25.5 7.9 24.8 9.8 24Zm27.5 2.9c2.6.6.3 2.6-1.1 3-5.2 2.9-10.4 5.8-15.6 8.7-2.1-.5-3.8-1.9-5.7-2.8-4.4-2.3-8.7-4.7-13.1-7-1.3-1.5 1.1-2.4 2-1C9.4 30.8 15 34 20.6 37c5.6-3.4 11.2-6.7 16.7-10.1Z M40,40""";
    /// <summary>
    /// A ring of outer radius 20 and inner radius 17.5 centered at 20,20, used as the base for
    /// circled stickers.
    /// </summary>
    private const string CirclePath = """M20 0C9 0 0 9 0 20S9 40 20 40s20-9 20-20S31 0 20 0Zm0 2.5c9.7 0 17.5 7.8 17.5 17.5S29.7 37.5 20 37.5 2.5 29.7 2.5 20 10.3 2.5 20 2.5Z""";
    /// <summary>
    /// Holds only move commands and no filled area, so a Union with it leaves just the glyphs.
    /// </summary>
    private const string EmptyPath = """M0,0 M40,40""";

    /// <summary>
    /// Matches each signed decimal number in serialized path data so it can be rounded; the 30000
    /// ms match timeout bounds the regex work.
    /// </summary>
    [GeneratedRegex(@"-?\d+(\.\d+)?", RegexOptions.CultureInvariant, 30000)]
    private static partial Regex DecimalsRegex();

    /// <summary>
    /// Builds a 40x40 sticker by cutting the number's glyph outline out of a ring, or from the
    /// glyph outline alone when not circled.
    /// </summary>
    private static string GetPathForPlayer(string number, bool isCircled)
    {
        using var path = SKPath.ParseSvgPathData(isCircled ? CirclePath : EmptyPath);
        using var paint = new SKPaint
        {
            Typeface = SKTypeface.Default, TextSize = 30, Style = SKPaintStyle.Fill
        };

        // Centers the text on x = 20 by starting half the measured width plus one to the left,
        // with the baseline at y = 30. For example, a width of 17 becomes 18, giving a start x of
        // 11.
        var textWidth = paint.MeasureText(number) + 1;
        using var roundedText = paint.GetTextPath(number, 20 - textWidth / 2, 30);
        // Difference subtracts the glyphs from the ring. With an empty base, Union keeps the glyphs
        // themselves, so uncircled numbers are drawn as solid text.
        using var numberPath = path.Op(roundedText, isCircled ? SKPathOp.Difference : SKPathOp.Union);

        // Rounds every number to at most two decimals with the invariant culture, so 12.3456
        // becomes 12.35 and 3.0 becomes 3, which keeps dot separators and shortens the string. The
        // result is then reframed with the 40x40 moves.
        return $"""M0,0 {DecimalsRegex().Replace(numberPath.ToSvgPathData(), m => float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture))} M40,40""";
    }

    /// <summary>
    /// White is the fill for most stickers; the opaque red is used for the defense players.
    /// </summary>
    private static readonly SKColor StickerWhite = SKColors.White;
    private static readonly SKColor StickerRed = SKColor.Parse("#FFF44336");

    /// <summary>
    /// Built once when the class initializes, so every GetPathForPlayer call, text measuring
    /// included, runs at that point. An empty label with circled set leaves the plain ring for the
    /// ball sticker, and defense stickers use X-prefixed labels.
    /// </summary>
    public static readonly ImmutableDictionary<StickerTypes, StickerData> StickerPaths =
               new Dictionary<StickerTypes, StickerData>
               {
                   [StickerTypes.PlayerBall1] = new(GetPathForPlayer("1", true), StickerWhite, "Point Guard with Ball"),
                   [StickerTypes.PlayerBall2] = new(GetPathForPlayer("2", true), StickerWhite, "Shooting Guard with Ball"),
                   [StickerTypes.PlayerBall3] = new(GetPathForPlayer("3", true), StickerWhite, "Small Forward with Ball"),
                   [StickerTypes.PlayerBall4] = new(GetPathForPlayer("4", true), StickerWhite, "Power Forward with Ball"),
                   [StickerTypes.PlayerBall5] = new(GetPathForPlayer("5", true), StickerWhite, "Center with Ball"),
                   [StickerTypes.Player1] = new(GetPathForPlayer("1", false), StickerWhite, "Point Guard on Offense"),
                   [StickerTypes.Player2] = new(GetPathForPlayer("2", false), StickerWhite, "Shooting Guard on Offense"),
                   [StickerTypes.Player3] = new(GetPathForPlayer("3", false), StickerWhite, "Small Forward on Offense"),
                   [StickerTypes.Player4] = new(GetPathForPlayer("4", false), StickerWhite, "Power Forward on Offense"),
                   [StickerTypes.Player5] = new(GetPathForPlayer("5", false), StickerWhite, "Center on Offense"),

                   [StickerTypes.PlayerDefense1] = new(GetPathForPlayer("X1", false), StickerRed, "Point Guard on Defense"),
                   [StickerTypes.PlayerDefense2] = new(GetPathForPlayer("X2", false), StickerRed, "Shooting Guard on Defense"),
                   [StickerTypes.PlayerDefense3] = new(GetPathForPlayer("X3", false), StickerRed, "Small Forward on Defense"),
                   [StickerTypes.PlayerDefense4] = new(GetPathForPlayer("X4", false), StickerRed, "Power Forward on Defense"),
                   [StickerTypes.PlayerDefense5] = new(GetPathForPlayer("X5", false), StickerRed, "Center on Defense"),

                   [StickerTypes.BallCircle] = new(GetPathForPlayer("", true), StickerWhite, "Ball"),
                   [StickerTypes.BallBasketball] = new(BasketballPath, StickerWhite, "Basketball"),
                   [StickerTypes.Cone] = new(ConePath, StickerWhite, "Cone")
               }.ToImmutableDictionary();
}
