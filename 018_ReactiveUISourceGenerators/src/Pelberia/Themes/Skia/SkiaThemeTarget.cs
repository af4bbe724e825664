/*
 * Keeps one static map from color keys to parsed Skia colors: Accept clears it and reloads it from
 * a theme's tables, and GetColor reads it, returning violet for unknown keys.
 */
using SkiaSharp;

namespace Pelberia.Themes.Skia;
public class SkiaThemeTarget : IThemeTarget
{
    /// <summary>
    /// Static, so every instance shares one map and the latest Accept on any instance wins.
    /// </summary>
    private static readonly Dictionary<string, SKColor> _colors = [];

    public static SKColor GetColor(string key)
    {
        if (!_colors.TryGetValue(key, out var color))
        {
            return SKColors.Violet;
        }

        return color;
    }

    public void Accept(Theme theme)
    {
        _colors.Clear();

        AddColors(theme.PrimaryColors);
        AddColors(theme.SecondaryColors);
        AddColors(theme.HighlightColors);

        AddColorTable(theme.IconsColors);
    }

    void AddColors(IEnumerable<ColorTable> colors)
    {
        if (colors is null) return;

        foreach (var color in colors)
        {
            AddColor(color.Key, color.Value);

            if (color.Secondary?.Any() ?? false)
            {
                // Nested ramps are keyed as parent key plus ramp key, e.g. "Accent" and "Light"
                // give "AccentLight".
                AddColorTable(color.Secondary, color.Key);
            }
        }
    }

    void AddColorTable(IEnumerable<ColorRamp> colors, string? parentKey = "")
    {
        if (colors is null) return;

        foreach (ColorRamp kp in colors)
        {
            AddColor(parentKey + kp.Key, kp.Value);
        }
    }

    void AddColor(string key, string value)
    {
        // Add throws on a key already present, so a repeated key stops Accept partway.
        _colors.Add(key, SKColor.Parse(value));
    }
}
