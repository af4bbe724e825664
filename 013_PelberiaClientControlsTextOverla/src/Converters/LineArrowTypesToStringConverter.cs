/*
 * Converts LineArrowTypes to the label shown to the user and back again, using one dictionary for
 * both directions. The labels differ from the enum names: None shows as "Line" and Line shows as
 * "Tally". A round trip therefore depends on the dictionary entries, not on the enum member names.
 */
using System.Globalization;

using Avalonia.Data.Converters;

using Pelberia.Client.Skia.Shapes.Abstraction.Line;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class LineArrowTypesToStringConverter : IValueConverter
{
    private static readonly IDictionary<LineArrowTypes, string> Mappings = new Dictionary<LineArrowTypes, string>
    {
        { LineArrowTypes.None, "Line" },
        { LineArrowTypes.Arrow, "Arrow" },
        { LineArrowTypes.Line, "Tally" },
        { LineArrowTypes.Handoff, "Handoff" }
    };

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null is treated as None, so an unset binding displays "Line". Any other non-enum object
        // throws ArgumentException.
        object res = value ?? LineArrowTypes.None;

        LineArrowTypes enumValue;
        if (res is LineArrowTypes lineArrowTypes)
        {
            enumValue = lineArrowTypes;
        }
        else
        {
            throw new ArgumentException($"Wrong object type {value?.GetType()}, should be {typeof(LineArrowTypes)}");
        }


        return TryMapToString(enumValue);
    }
    
    private static string TryMapToString(LineArrowTypes enumValue)
    {
       
        // Every current enum member has an entry. A new member left out of Mappings throws
        // NotSupportedException here.
        if (!Mappings.TryGetValue(enumValue, out var mappedValue))
        {
            throw new NotSupportedException($"Missing mapping Key:{enumValue}");
        }

        return mappedValue;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is already the enum passes straight through unchanged.
        if (value is LineArrowTypes valueArrowType)
            return valueArrowType;

        return TryMapToEnum(value);
    }

    private static LineArrowTypes TryMapToEnum(object value)
    {
        // The text is compared case-insensitively against the labels: "tally" finds "Tally" and
        // resolves to LineArrowTypes.Line. Null or an unknown label never matches, so it throws
        // below.
        string foundValue = Mappings.Values.FirstOrDefault(v => v.Equals(value?.ToString(), StringComparison.OrdinalIgnoreCase));

        if (foundValue == null)
        {
            throw new NotSupportedException($"Missing mapping Value:{value}");
        }


        // The labels are unique, so the first pair carrying the found label is the only one.
        return Mappings.First(kvp => kvp.Value == foundValue).Key;
    }
}
