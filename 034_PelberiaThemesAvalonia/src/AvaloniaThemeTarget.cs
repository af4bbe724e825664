/*
 * Copies a theme's colours, fonts, vector icons and disabled opacity into an Avalonia resource
 * dictionary under string keys, so styles can look them up by name. Accept drives every step: each
 * colour table becomes a SolidColorBrush entry, nested secondary ramps are keyed with their
 * parent's key as a prefix, each font becomes three entries, and icon path data is parsed into
 * geometries. Null collections on the theme are treated as empty, so a partial theme adds only
 * what it has.
 */
using global::Avalonia.Markup.Xaml.Styling;
using Avalonia.Controls;
using Avalonia.Media;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia;

public class AvaloniaThemeTarget : IThemeTarget
{
    private readonly IThemeConfigProvider _configProvider;
    private readonly IResourceDictionary _resources;
    private readonly ResourceFileWriter _resourceFileWriter;

    public AvaloniaThemeTarget(
        IThemeConfigProvider configProvider,
        IResourceDictionary resources)
    {
        _configProvider = configProvider ?? throw new ArgumentNullException(nameof(configProvider));
        _resources      = resources      ?? throw new ArgumentNullException(nameof(resources));
    }

    /// <summary>
    /// Puts the theme into the app's resources: its colour tables (primary, secondary, highlight,
    /// icon colours) as brushes, its fonts, its vector icons as geometries and the disabled
    /// opacity the controls' styles look up.
    /// </summary>
    public void Accept(Theme theme)
    {
        AddColors(theme.PrimaryColors ?? []);
        AddColors(theme.SecondaryColors ?? []);
        AddColors(theme.HighlightColors ?? []);
        // Icon colours are added with no parent prefix, so their keys are used as they stand.
        AddColorTable(theme.IconsColors ?? []);
        AddFonts(theme.Fonts ?? []);

        if (theme.VectorIcons is not null)
        {
            AddIcons(theme);
        }

        _resources["OpacityWhenDisabled"] = theme.OpacityWhenDisabled;
    }

    private void AddIcons(Theme theme)
    {
        foreach (var icon in theme.VectorIcons)
        {
            _resourceFileWriter?.AppendStyle(icon.Key, "StreamGeometry", icon.Data);
            _resources[icon.Key] = Geometry.Parse(icon.Data);
        }
    }

    private void AddFonts(IEnumerable<FontStyle> fonts)
    {
        foreach (var font in fonts)
        {
            // Each font adds three keys built from its Key, e.g. "Body" gives "BodyFontName",
            // "BodyWeight" and "BodySize".
            _resources[font.Key + "FontName"] = new FontFamily(font.FontName);
            _resources[font.Key + "Weight"]   = font.Weight.ToAvalonia();
            // Points to pixels at 96 per inch: a 12 pt font is stored as 12 × 4/3 = 16.
            _resources[font.Key + "Size"]     = font.Size * (4.0 / 3.0); //To pixels from points
        }
    }

    private void AddColors(IEnumerable<ColorTable> colors)
    {
        foreach (var colorTable in colors)
        {
            AddColor(colorTable.Key, colorTable.Value);
            if (colorTable.Secondary?.Any() == true)
            {
                // Secondary ramps are stored under the parent key followed by their own key, e.g.
                // parent "Primary" with ramp "Light" becomes "PrimaryLight".
                AddColorTable(colorTable.Secondary, colorTable.Key);
            }
        }
    }

    private void AddColorTable(IEnumerable<ColorRamp> colors, string parentKey = "")
    {
        foreach (var colorTable in colors)
        {
            AddColor(parentKey + colorTable.Key, colorTable.Value);
        }
    }

    private void AddColor(string key, string value)
    {
        // Color.Parse throws on a string it cannot read, which stops Accept with the entries
        // written before it already in the dictionary; the indexer write replaces any earlier
        // value under the same key.
        var brush = new SolidColorBrush(Color.Parse(value), 1.0);
        _resources[key] = brush;
    }
}
