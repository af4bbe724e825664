/*
 * Turns an ArrowDirection value bound from the view into a fixed English label for display. Any
 * other input, including null, yields null.
 */
using System.Globalization;

using Avalonia.Data.Converters;

using Pelberia.Client.Skia.Shapes.Enums;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class ArrowDirectionToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The pattern match also rejects boxed values of other enum types, so they fall through to
        // null.
        if (value is ArrowDirection direction)
        {

            return GetTextForDirection(direction);
        }

        return null;
    }

    private static string GetTextForDirection(ArrowDirection direction)
    {
        // Each of the six directions has its own label, and the two-way ones are hyphenated:
        // LeftRight gives "Left-Right". A value outside the six, such as a cast integer, throws
        // NotSupportedException.
        return direction switch
        {
            ArrowDirection.Right => "Right",
            ArrowDirection.Left => "Left",
            ArrowDirection.Up => "Up",
            ArrowDirection.Down => "Down",
            ArrowDirection.LeftRight => "Left-Right",
            ArrowDirection.UpDown => "Up-Down",
            _ => throw new NotSupportedException($"Unsupported arrow type: {direction}")
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


}
