/*
 * Maps a number to a bool by sorting it into one of six classes, NaN, negative infinity, positive
 * infinity, below zero, zero and above zero, each with its own flag. With the default flags only
 * values above zero give true.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using TelvaRia.Model.Utils;

namespace TelvaRia.Controls.Converters;

public class NumberToBoolConverter : IValueConverter
{
    public bool BelowZeroVisible { get; set; }
    public bool AboveZeroVisible { get; set; } = true;
    public bool ZeroVisible { get; set; }
    public bool PositiveInfinityVisible { get; set; }
    public bool NegativeInfinityVisible { get; set; }
    public bool NanVisible { get; set; }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A null result from ConversionHelper.GetNumberValue means no number could be read, and
        // gives false whatever the flags say.
        double? number = ConversionHelper.GetNumberValue(value);

        if (number.HasValue == false)
        {
            return false;
        }

        var numberValue = number.Value;

        // NaN and the infinities are checked first because NaN fails every comparison below and
        // the infinities would otherwise fall into the below-zero or above-zero flags.
        if (double.IsNaN(numberValue))
        {
            return NanVisible;
        }

        if (double.IsNegativeInfinity(numberValue))
        {
            return NegativeInfinityVisible;
        }

        if (double.IsPositiveInfinity(numberValue))
        {
            return PositiveInfinityVisible;
        }

        if (numberValue < 0)
        {
            return BelowZeroVisible;
        }

        // Negative zero equals 0 and is not below it, so -0.0 uses ZeroVisible.
        if (numberValue == 0)
        {
            return ZeroVisible;
        }

        if (numberValue > 0)
        {
            return AboveZeroVisible;
        }

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
