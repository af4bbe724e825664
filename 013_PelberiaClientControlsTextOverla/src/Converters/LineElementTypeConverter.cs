/*
 * Maps a LineElementTypes value to an icon geometry for that line style, for Avalonia bindings.
 * The four shapes are parsed once into static fields and shared by every binding. Values that are
 * not LineElementTypes, including null, give null. LineLineElementTypeConverter maps the same four
 * values to its own separate geometries, so changing one set does not affect the other.
 */
using System.Globalization;

using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Client.Skia.Shapes.Abstraction.Line;

// ReSharper disable StringLiteralTypo

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class LineElementTypeConverter : IValueConverter
{
    /// <summary>
    /// Each field holds a parsed path string. If any string fails to parse, the failure surfaces as
    /// a type initialization error the first time the converter is used.
    /// </summary>
    private static StreamGeometry NormalLineGeometry = StreamGeometry.Parse("m 0,0 m 15,8 v 1 c 0,0 0,0 0,0 H 1 C 1,9 1,9 1,9 V 8 c 0,0 0,0 0,0 z m 1,8");
    private static StreamGeometry PassingLineGeometry = StreamGeometry.Parse("M 0,0 M 1,8 V 9 H 4 V 8 Z M 5,8 V 9 H 8 V 8 Z m 4,0 v 1 h 3 V 8 Z m 4,0 v 1 h 2 V 8 Z m 3,8");
    private static StreamGeometry ShootingLineGeometry = StreamGeometry.Parse("M 0,0 M 1,8 V 9 H 2 V 8 Z M 3,8 V 9 H 4 V 8 Z M 5,8 V 9 H 6 V 8 Z M 7,8 V 9 H 8 V 8 Z m 2,0 v 1 h 1 V 8 Z m 2,0 v 1 h 1 V 8 Z m 2,0 v 1 h 1 V 8 Z m 3,8");
    private static StreamGeometry DribbleLineGeometry = StreamGeometry.Parse("M 0,0 M 6.529,6 C 6.058,6 5.683,6.306 5.391,6.703 5.146,7.035 4.927,7.464 4.713,8 H 1 V 9 H 4.969 L 5,9.012 V 9 H 5.406 L 5.525,8.672 C 5.761,8.031 5.997,7.566 6.195,7.297 6.393,7.028 6.511,7 6.529,7 6.548,7 6.663,7.028 6.861,7.297 7.059,7.566 7.295,8.031 7.531,8.672 7.786,9.364 8.041,9.9 8.334,10.297 8.626,10.694 8.999,11 9.471,11 9.942,11 10.317,10.694 10.609,10.297 10.854,9.965 11.073,9.536 11.287,9 H 15 V 8 H 11.031 L 11,7.988 V 8 H 10.594 L 10.475,8.328 C 10.239,8.969 10.003,9.434 9.805,9.703 9.607,9.972 9.489,10 9.471,10 9.452,10 9.337,9.972 9.139,9.703 8.941,9.434 8.705,8.969 8.469,8.328 8.214,7.636 7.958,7.101 7.666,6.703 7.374,6.306 7.001,6 6.529,6 Z M 16,16");

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed LineElementTypes matches. A label string or an integer is not converted and
        // returns null.
        if (value is LineElementTypes lineElementTypes)
        {
            return GetGeometryForLineElementType(lineElementTypes);
        }

        return null;
    }


    private static StreamGeometry GetGeometryForLineElementType(LineElementTypes lineElementType)
    {
        // DribblingLines maps to DribbleLineGeometry. Values outside the four listed members throw
        // NotSupportedException.
        return lineElementType switch
        {
            LineElementTypes.NormalLine => NormalLineGeometry,
            LineElementTypes.PassingLine => PassingLineGeometry,
            LineElementTypes.ShootingLine => ShootingLineGeometry,
            LineElementTypes.DribblingLines => DribbleLineGeometry,

            _ => throw new NotSupportedException($"Unsupported line element type: {lineElementType}")
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


}
