/*
 * Base for one-way converters that turn a bound bool into TrueValue or FalseValue of type TValue,
 * and anything that is not a bool into DefaultValue.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public abstract class BoolToValueConverter<TValue> : IValueConverter
{
    public TValue TrueValue { get; set; }
    public TValue FalseValue { get; set; }
    public TValue DefaultValue { get; set; }

    public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        if (value is bool b)
        {
            return b ? TrueValue : FalseValue;
        }

        // Null and non-bool inputs, such as the string "true", land here and are not parsed.
        return DefaultValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
