/*
 * Base for two-way converters between an enum and a bool. Convert reports whether the bound value
 * equals TrueValue, and ConvertBack picks TrueValue or FalseValue from a bool. Each direction
 * throws InvalidOperationException for any other input type, including null.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public abstract class EnumToBoolConverter<TEnum> : IValueConverter
    where TEnum : Enum
{
    protected abstract TEnum TrueValue { get; }
    protected abstract TEnum FalseValue { get; }

    public virtual object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        TEnum val;

        if (value is TEnum testVal)
        {
            val = testVal;
        }
        else
        {
            throw new InvalidOperationException("Convert for EnumToBoolConverter only works with TEnum binding to bool property.");
        }

        // Comparing Int32 forms matches by underlying number, so any member other than TrueValue
        // gives false, not only FalseValue.
        return System.Convert.ToInt32(val) == System.Convert.ToInt32(TrueValue);
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        bool boolValue;

        if (value is bool boolVal)
        {
            boolValue = boolVal;
        }
        else
        {
            throw
                new InvalidOperationException("Convert back for EnumToBoolConverter only work with TEnum binding to bool property.");
        }

        return boolValue ? TrueValue : FalseValue;
    }
}
