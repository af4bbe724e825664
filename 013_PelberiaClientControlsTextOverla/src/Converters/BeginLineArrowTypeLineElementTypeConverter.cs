/*
 * Maps a LineArrowTypes value to the start-cap geometry drawn with a line element, for Avalonia
 * bindings. The shapes are parsed once into static fields shared by all instances. Non-enum input,
 * including null, returns null.
 */
using System.Globalization;

using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Client.Skia.Shapes.Abstraction.Line;
// ReSharper disable StringLiteralTypo

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class BeginLineArrowTypeLineElementTypeConverter : IValueConverter
{
    private static readonly StreamGeometry BeginLineGeometry = StreamGeometry.Parse("M 0,0 m 0,5 h 1 v 0 7 0 H 0 v 0 z M 16,16");
    private static readonly StreamGeometry BeginArrowGeometry = StreamGeometry.Parse("M 0,0 M 4,5 0,8.5 4,12 Z M 16,16");
    private static readonly StreamGeometry HandoffGeometry = StreamGeometry.Parse("M 0,0 M 4 5 h 1 v 7 H 4 z M 16,16");


    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is LineArrowTypes lineArrowTypes)
        {
            return GetGeometryForLineArrowType(lineArrowTypes);
        }

        return null;
    }

    private static StreamGeometry GetGeometryForLineArrowType(LineArrowTypes lineArrowTypes)
    {
        // None returns null rather than a geometry, so a bound Path gets no cap data for it. Line,
        // Arrow and Handoff each return their own shared geometry, and any other value throws
        // NotSupportedException.
        return lineArrowTypes switch
        {
            LineArrowTypes.None => null,
            LineArrowTypes.Line => BeginLineGeometry,
            LineArrowTypes.Arrow => BeginArrowGeometry,
            LineArrowTypes.Handoff => HandoffGeometry,
            _ => throw new NotSupportedException($"Unsupported line arrow type: {lineArrowTypes}")
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
