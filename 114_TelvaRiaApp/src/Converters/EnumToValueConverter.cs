/*
 * Base for one-way enum converters. Convert passes a TEnum to the subclass's ConvertEnumToValue
 * and returns null for null or for any other type.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace TelvaRia.App.Converters;

public abstract class EnumToValueConverter<TEnum> : IValueConverter
        where TEnum : Enum
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is TEnum enumValue)
        {
            return ConvertEnumToValue(enumValue);
        }

        return null;
    }

    /// <summary>
    /// Converting back is not supported, so a two-way binding throws here.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    protected abstract object? ConvertEnumToValue(TEnum enumValue);
}
