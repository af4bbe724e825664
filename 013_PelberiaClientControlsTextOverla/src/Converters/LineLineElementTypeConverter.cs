/*
 * Maps a LineElementTypes value to the geometry for the line segment itself. It covers the same
 * four styles as LineElementTypeConverter but uses its own path strings. Each geometry is parsed
 * once into a static field, so all instances and bindings share one StreamGeometry per style.
 * Input that is not a LineElementTypes returns null, and an undefined enum value throws
 * NotSupportedException.
 */
using System.Globalization;

using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Client.Skia.Shapes.Abstraction.Line;

// ReSharper disable StringLiteralTypo

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class LineLineElementTypeConverter : IValueConverter
{
    /// <summary>
    /// The geometries are created during type initialization, before the first Convert call. A
    /// malformed string in any field fails that initialization for every style, not just its own.
    /// </summary>
    private static StreamGeometry NormalLineGeometry = StreamGeometry.Parse("M 0,0 M 16,8 V 9 9 H 0 V 9 8 8 Z M 16,16");
    private static StreamGeometry PassingLineGeometry = StreamGeometry.Parse("M 0,0 M 1,8 V 9 H 4 V 8 Z M 5,8 V 9 H 8 V 8 Z m 4,0 v 1 h 3 V 8 Z m 4,0 v 1 h 3 V 8 Z M 16,16");
    private static StreamGeometry ShootingLineGeometry = StreamGeometry.Parse("M 0,0 M 1,8 V 9 H 2 V 8 Z M 3,8 V 9 H 4 V 8 Z M 5,8 V 9 H 6 V 8 Z M 7,8 V 9 H 8 V 8 Z m 2,0 v 1 h 1 V 8 Z m 2,0 v 1 h 1 V 8 Z m 2,0 v 1 h 1 V 8 Z m 2,0 v 1 h 1 V 8 Z M 16,16");
    private static StreamGeometry DribbleLineGeometry = StreamGeometry.Parse("M0,0 M 2.498 6 C 2.012 6 1.573 6.268 1.211 6.662 C 0.901 7 0.622 7.443 0.348 8 L 0 8 L 0 8.5 L 0 8.746 L 0 9 L 0.551 9 L 0.98 9 L 1 9 L 1 8.957 L 1.113 8.709 C 1.406 8.071 1.696 7.61 1.945 7.338 C 2.195 7.066 2.373 7 2.498 7 C 2.623 7 2.797 7.066 3.047 7.338 C 3.297 7.61 3.586 8.071 3.879 8.709 C 4.198 9.404 4.519 9.943 4.881 10.338 C 5.243 10.732 5.68 11 6.166 11 C 6.653 11 7.089 10.732 7.451 10.338 C 7.813 9.943 8.134 9.404 8.453 8.709 C 8.746 8.071 9.035 7.61 9.285 7.338 C 9.535 7.066 9.709 7 9.834 7 C 9.959 7 10.137 7.066 10.387 7.338 C 10.636 7.61 10.924 8.071 11.217 8.709 C 11.536 9.404 11.857 9.943 12.219 10.338 C 12.581 10.732 13.017 11 13.504 11 C 13.99 11 14.427 10.732 14.789 10.338 C 15.099 10 15.378 9.557 15.652 9 L 16 9 L 16 8.5 L 16 8.254 L 16 8 L 15.449 8 L 15.02 8 L 15 8 L 15 8.043 L 14.887 8.291 C 14.594 8.929 14.304 9.39 14.055 9.662 C 13.805 9.934 13.629 10 13.504 10 C 13.379 10 13.203 9.934 12.953 9.662 C 12.703 9.39 12.414 8.929 12.121 8.291 C 11.802 7.596 11.481 7.057 11.119 6.662 C 10.757 6.268 10.32 6 9.834 6 C 9.347 6 8.913 6.268 8.551 6.662 C 8.189 7.057 7.868 7.596 7.549 8.291 C 7.256 8.929 6.966 9.39 6.717 9.662 C 6.467 9.934 6.291 10 6.166 10 C 6.041 10 5.865 9.934 5.615 9.662 C 5.366 9.39 5.076 8.929 4.783 8.291 C 4.464 7.596 4.143 7.057 3.781 6.662 C 3.419 6.268 2.985 6 2.498 6 z M16,16");

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or any non-enum value returns null, so a bound Path gets no data instead of raising
        // an error.
        if (value is LineElementTypes lineElementTypes)
        {
            return GetGeometryForLineElementType(lineElementTypes);
        }

        return null;
    }

    private static StreamGeometry GetGeometryForLineElementType(LineElementTypes lineElementType)
    {
        // A new LineElementTypes member needs a case both here and in LineElementTypeConverter.
        // Both switches throw NotSupportedException for unmatched values, so missing either one
        // breaks that binding at run time.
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
