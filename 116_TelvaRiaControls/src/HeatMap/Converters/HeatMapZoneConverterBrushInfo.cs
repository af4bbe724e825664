/*
 * Holds the four brushes used to paint a heat-map zone, built either from existing brushes or from
 * colors.
 */
using Avalonia.Media;

namespace TelvaRia.Controls.HeatMap.Converters;

public class HeatMapZoneConverterBrushInfo
{
    public HeatMapZoneConverterBrushInfo(Brush background, Brush foreground, Brush border, Brush zoneItemBorder)
    {
        Background = background;
        Foreground = foreground;
        Border = border;
        ZoneItemBorder = zoneItemBorder;
    }

    /// <summary>
    /// Only the background color is required. Each omitted color leaves its brush null instead of
    /// giving it a default. Each given color gets its own new SolidColorBrush.
    /// </summary>
    public HeatMapZoneConverterBrushInfo(Color background, Color? foreground = null, Color? border = null, Color? zoneItemBorder = null)
    {
        Background = new SolidColorBrush(background);
        Foreground = foreground != null ? new SolidColorBrush(foreground.Value) : null;
        Border = border != null ? new SolidColorBrush(border.Value) : null;
        ZoneItemBorder = zoneItemBorder != null ? new SolidColorBrush(zoneItemBorder.Value) : null;
    }

    public Brush? Background { get; private set; }
    public Brush? Foreground { get; private set; }
    public Brush? Border { get; private set; }
    public Brush? ZoneItemBorder { get; private set; }
}
