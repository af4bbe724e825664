using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// True when the value equals any comma-separated enum name in the parameter, matched
/// case-insensitively.
/// </summary>
public class MatchingEnumToBoolConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null || parameter is null)
        {
            return false;
        }

        var values = parameter.ToString()!.Split(',');
        foreach (string varParameterFrom in values)
        {
            // Enum.Parse throws for a name not in the enum, including names with spaces around
            // them.
            if (Enum.Parse(value.GetType(), varParameterFrom, true).Equals(value))
            {
                return true;
            }
        }

        return false;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // For plain and nullable enum targets alike, false leaves the source as it is (checking
        // another option is what clears this one); true returns the parameter as is, which may be a
        // string, not an enum.
        return !(bool)value!
            ? BindingOperations.DoNothing
            : parameter!;
    }
}
