/*
 * Maps a LineArrowTypes value to the end-cap geometry drawn with a line element, the end-side
 * counterpart of BeginLineArrowTypeLineElementTypeConverter. The shapes are parsed once into
 * shared static fields. Non-enum input, including null, returns null.
 */
using System.Globalization;

using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Client.Skia.Shapes.Abstraction.Line;

// ReSharper disable StringLiteralTypo

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class EndLineArrowTypeLineElementTypeConverter : IValueConverter
{
    private static readonly StreamGeometry EndLineGeometry = StreamGeometry.Parse("M 0,0 m 15,5 h 1 v 0 7 0 h -1 v 0 z M 16,16");
    private static readonly StreamGeometry EndArrowGeometry = StreamGeometry.Parse("M 0,0 M 12,5 16,8.5 12,12 Z M 16,16");
    private static readonly StreamGeometry HandoffGeometry = StreamGeometry.Parse("M 0,0 M 11 5 h 1 v 7 h -1 z M 16,16");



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
        // None yields null, leaving a bound Path with no cap. The other three values each return
        // their own static geometry, and anything else throws NotSupportedException.
        return lineArrowTypes switch
        {
            LineArrowTypes.None => null,
            LineArrowTypes.Line => EndLineGeometry,
            LineArrowTypes.Arrow => EndArrowGeometry,
            LineArrowTypes.Handoff => HandoffGeometry,

            _ => throw new NotSupportedException($"Unsupported line arrow type: {lineArrowTypes}")
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
