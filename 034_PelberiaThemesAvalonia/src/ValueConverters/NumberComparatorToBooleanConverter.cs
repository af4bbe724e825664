/*
 * One-way converter that compares a bound number against TargetValue using the chosen
 * ComparatorType and returns the boolean result.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class NumberComparatorToBooleanConverter<T> : IValueConverter where T : System.Numerics.INumber<T>
{
    /// <summary>
    /// The comparison threshold. Its type T should match the bound value's runtime type.
    /// </summary>
    public T TargetValue { get; set; }
    /// <summary>
    /// Defaults to Less, the enum's first member.
    /// </summary>
    public NumberComparatorConverterType ComparatorType { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The value is compared through non-generic IComparable, so a boxed int compared with a
        // double TargetValue throws ArgumentException from the built-in CompareTo.
        if (value is not IComparable n ||
            TargetValue is null)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // Example: with TargetValue 10 and More, a value of 12 gives true. A ComparatorType
        // outside the defined members throws.
        return ComparatorType switch
        {
            NumberComparatorConverterType.Less => n.CompareTo(TargetValue) < 0,
            NumberComparatorConverterType.LessOrEqual => n.CompareTo(TargetValue) <= 0,
            NumberComparatorConverterType.More => n.CompareTo(TargetValue) > 0,
            NumberComparatorConverterType.MoreOrEqual => n.CompareTo(TargetValue) >= 0,
            NumberComparatorConverterType.Equal => n.CompareTo(TargetValue) == 0,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The comparison modes; More means strictly greater.
    /// </summary>
    public enum NumberComparatorConverterType
    {
        Less,
        LessOrEqual,
        More,
        MoreOrEqual,
        Equal
    }
}
