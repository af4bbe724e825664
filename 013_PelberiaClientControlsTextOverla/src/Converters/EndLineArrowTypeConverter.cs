/*
 * Maps a LineArrowTypes value to a small icon geometry for the end of a line, the end-side
 * counterpart of BeginLineArrowTypeConverter with its own set of four shapes. The geometries are
 * parsed once into static fields shared by every instance and binding. Input that is not a
 * LineArrowTypes, including null, yields null.
 */
using System.Globalization;

using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Client.Skia.Shapes.Abstraction.Line;

// ReSharper disable StringLiteralTypo

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class EndLineArrowTypeConverter : IValueConverter
{
    /// <summary>
    /// This uses the same path string as BeginLineArrowTypeConverter.NoneGeometry but is a separate
    /// parsed object, so editing one leaves the other unchanged.
    /// </summary>
    private static readonly StreamGeometry NoneGeometry = StreamGeometry.Parse("M 0,0 M 8,8 V 9 9 H 0 V 9 8 8 Z M 8,16");
    private static readonly StreamGeometry ArrowGeometry = StreamGeometry.Parse("M 0,0 M 4,5 V 8 H 0 v 1 h 4 v 3 L 8,8.5 Z m 4,11");
    private static readonly StreamGeometry LineGeometry = StreamGeometry.Parse("M 0,0 M 7,5 V 8 H 0 v 1 h 7 v 3 H 8 V 5 Z M 8,16");
    private static readonly StreamGeometry HandoffGeometry = StreamGeometry.Parse("M 0,0 M 5 5 v 3 H 0 V 9 H 5 v 3 H 6 V 9 H 8 V 8 H 6 V 5 Z M 8,16");

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is LineArrowTypes lineArrowTypes)
        {
            return GetGeometryForLineArrowType(lineArrowTypes);
        }

        return null;
    }

    /// <summary>
    /// Unlike EndLineArrowTypeLineElementTypeConverter, this maps None to a real geometry, so each
    /// of the four known values has something to draw.
    /// </summary>
    private static StreamGeometry GetGeometryForLineArrowType(LineArrowTypes lineArrowTypes)
    {
        // Line (the tally end) maps to LineGeometry; unlisted values throw.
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
