/*
 * Maps a LineArrowTypes value to a small icon geometry for the start of a line, for Avalonia
 * bindings. The four geometries are parsed once into static fields, so every converter instance
 * and every binding gets the same shared StreamGeometry objects. Input that is not a
 * LineArrowTypes, including null, gives null.
 */
using System.Globalization;

using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Client.Skia.Shapes.Abstraction.Line;
// ReSharper disable StringLiteralTypo

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class BeginLineArrowTypeConverter : IValueConverter
{
    /// <summary>
    /// These are parsed during type initialization, so a malformed path string here would break the
    /// whole converter type, not just one case.
    /// </summary>
    private static readonly StreamGeometry NoneGeometry = StreamGeometry.Parse("M 0,0 M 8,8 V 9 9 H 0 V 9 8 8 Z M 8,16");
    private static readonly StreamGeometry ArrowGeometry = StreamGeometry.Parse("M 0,0 M 4,5 0,8.5 4,12 V 9 H 8 V 8 H 4 Z m 4,11");
    private static readonly StreamGeometry LineGeometry = StreamGeometry.Parse("m 0,0 m 0,5 v 7 H 1 V 9 H 8 V 8 H 1 V 5 Z m 8,11");
    private static readonly StreamGeometry HandoffGeometry = StreamGeometry.Parse("M 0,0 M 2 5 v 3 H 0 V 9 H 2 v 3 H 3 V 9 H 8 V 8 H 3 V 5 Z M 8,16");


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
        // None still returns a geometry here, unlike BeginLineArrowTypeLineElementTypeConverter,
        // which returns null for None. Any undefined enum value throws NotSupportedException.
        return lineArrowTypes switch
        {
            LineArrowTypes.None => NoneGeometry,
            LineArrowTypes.Arrow => ArrowGeometry,
            LineArrowTypes.Line => LineGeometry,
            LineArrowTypes.Handoff => HandoffGeometry,
            _ => throw new NotSupportedException($"Unsupported line arrow type: {lineArrowTypes}")
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
