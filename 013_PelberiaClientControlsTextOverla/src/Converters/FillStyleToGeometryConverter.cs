/*
 * Supplies the preview geometry for a FillStyle value in Avalonia bindings, choosing one of three
 * shapes for solid, hatched and cross-hatched fills. Each path is parsed once into a static field,
 * so all bindings share the same StreamGeometry instances. Input that is not a FillStyle,
 * including null, converts to null.
 */
using System.Globalization;

using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class FillStyleToGeometryConverter : IValueConverter
{
    /// <summary>
    /// The fields are initialized when the type is first used. A bad path string in any of them
    /// throws during type initialization and breaks every fill style, not only the one whose string
    /// is wrong.
    /// </summary>
    private static StreamGeometry Solid = StreamGeometry.Parse("m 0,0 h 15 c 0,0 0,0 0,0 v 12 c 0,0 0,0 0,0 H 0 c 0,0 0,0 0,0 z");
    private static StreamGeometry Hatched = StreamGeometry.Parse("M 2.016,0 0,2.016 V 3.43 L 3.43,0 Z M 6.258,0 0,6.258 V 7.672 L 7.672,0 Z M 10.5,0 0,10.5 v 1.414 L 11.914,0 Z M 14.744,0 2.744,12 H 4.158 L 15,1.158 V 0 Z M 15,3.986 6.986,12 H 8.402 L 15,5.4 Z M 15,8.23 11.23,12 h 1.414 L 15,9.645 Z");

    private static StreamGeometry CrossHatched = StreamGeometry.Parse(
        "M 2.016,0 0.965,1.051 0,0.086 V 1.5 L 0.258,1.758 0,2.016 V 3.43 L 0.965,2.465 2.379,3.879 0.965,5.293 0,4.328 V 5.742 L 0.258,6 0,6.258 V 7.672 L 0.965,6.707 2.379,8.121 0.965,9.535 0,8.57 V 9.984 L 0.258,10.242 0,10.5 v 1.414 L 0.965,10.949 2.016,12 H 2.744 3.43 4.158 L 5.207,10.949 6.258,12 H 6.986 7.672 8.402 L 9.451,10.951 10.5,12 h 0.73 0.684 0.73 L 13.695,10.949 14.744,12 H 15 V 10.842 L 14.402,10.242 15,9.645 V 8.23 L 13.695,9.535 12.279,8.121 13.693,6.707 15,8.014 V 6.6 L 14.4,6 15,5.4 V 3.986 L 13.693,5.293 12.279,3.879 13.695,2.465 15,3.77 V 2.355 L 14.402,1.758 15,1.158 V 0 H 14.744 L 13.695,1.051 12.645,0 H 11.914 11.23 10.5 L 9.451,1.049 8.402,0 H 7.672 6.986 6.258 L 5.207,1.051 4.158,0 H 3.43 2.744 Z M 11.572,0.342 12.988,1.758 11.572,3.172 10.158,1.756 Z M 3.086,0.344 4.5,1.758 3.086,3.172 1.672,1.758 Z m 4.242,0 L 8.742,1.758 7.328,3.172 5.914,1.758 Z M 5.207,2.465 6.621,3.879 5.207,5.293 3.793,3.879 Z m 4.242,0 L 10.865,3.879 9.451,5.293 8.035,3.879 Z M 3.086,4.586 4.5,6 3.086,7.414 1.672,6 Z m 4.242,0 L 8.744,6 7.328,7.414 5.914,6 Z m 4.244,0 L 12.986,6 11.572,7.414 10.158,6 Z M 5.207,6.707 6.621,8.121 5.207,9.535 3.793,8.121 Z m 4.244,0 L 10.865,8.121 9.449,9.535 8.035,8.121 Z M 3.086,8.828 4.5,10.242 3.086,11.656 1.672,10.242 Z m 4.242,0 1.414,1.414 L 7.328,11.656 5.914,10.242 Z m 4.244,0 1.416,1.414 -1.416,1.416 -1.414,-1.414 z");

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed FillStyle matches. A string such as "Solid" or an integer is not parsed and
        // returns null.
        if (value is FillStyle fillStyle)
        {
            return GetGeometryForFillStyle(fillStyle);
        }
        
        return null;
    }

    private static StreamGeometry GetGeometryForFillStyle(FillStyle fillStyle)
    {
        // Exactly three styles are mapped. Adding a FillStyle member without a case here makes
        // Convert throw NotSupportedException for that member at binding time, not at compile
        // time.
        return fillStyle switch
        {
            FillStyle.Solid => Solid,
            FillStyle.Hatched => Hatched,
            FillStyle.CrossHatched => CrossHatched,

            _ => throw new NotSupportedException($"Unsupported fill style: {fillStyle}")
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
