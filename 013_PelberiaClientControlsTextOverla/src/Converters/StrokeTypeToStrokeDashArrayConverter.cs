/*
 * Turns a StrokeTypes value into a dash array for a shape's stroke. A null result leaves the
 * stroke solid, and each patterned type gets a new list of alternating dash and gap lengths.
 */
using System;
using System.Globalization;
using Avalonia.Collections;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class StrokeTypeToStrokeDashArrayConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null input returns null here, which draws a solid stroke.
        if (value != null)
        {
            // The direct cast has no type check, so a non-null value that is not a boxed
            // StrokeTypes throws InvalidCastException.
            var strokeType = (Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes)value;

            switch (strokeType)
            {
                case Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.Solid:
                    // Solid returns no dash array at all rather than an empty list.
                    return null;
                case Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.Dotted:
                    // Each case builds a fresh list, so no two bindings share or mutate one
                    // instance. Entries alternate dash length and gap length, starting with a
                    // dash.
                    var dottedStyle = new AvaloniaList<double>();
                    dottedStyle.Add(1.0);
                    dottedStyle.Add(1.0);
                    return dottedStyle;
                case Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.Lines:
                    var dashedStyle1 = new AvaloniaList<double>();
                    dashedStyle1.Add(5.0);
                    dashedStyle1.Add(3.0);
                    return dashedStyle1;
                // The 5, 3, 1, 3 pattern repeats as a 5-long dash, a 3 gap, a 1-long dot and a 3
                // gap.
                case Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.LineDot:
                    var dashDotStyle1 = new AvaloniaList<double>();
                    dashDotStyle1.Add(5.0);
                    dashDotStyle1.Add(3.0);
                    dashDotStyle1.Add(1.0);
                    dashDotStyle1.Add(3.0);
                    return dashDotStyle1;
                case Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.LongLineDot:
                    var dashDotStyle2 = new AvaloniaList<double>();
                    dashDotStyle2.Add(10.0);
                    dashDotStyle2.Add(3.0);
                    dashDotStyle2.Add(1.0);
                    dashDotStyle2.Add(3.0);
                    return dashDotStyle2;
                // This is the LongLineDot pattern with a second dot-and-gap pair appended: 10
                // dash, 3 gap, 1 dot, 3 gap, 1 dot, 3 gap.
                case Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes.LongLineDoubleDot:
                    var dashDotStyle3 = new AvaloniaList<double>();
                    dashDotStyle3.Add(10.0);
                    dashDotStyle3.Add(3.0);
                    dashDotStyle3.Add(1.0);
                    dashDotStyle3.Add(3.0);
                    dashDotStyle3.Add(1.0);
                    dashDotStyle3.Add(3.0);
                    return dashDotStyle3;
                // Unlisted stroke types fall back to a solid stroke instead of failing.
                default:
                    return null;
            }
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
