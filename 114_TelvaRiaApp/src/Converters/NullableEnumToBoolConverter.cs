using System;
using Avalonia.Data.Converters;

namespace TelvaRia.App.Converters
{
    /// <summary>
    /// Shows one enum member as true and anything else, null included, as false; ConvertBack writes
    /// TrueValue for true, FalseValue for false and null for null.
    /// </summary>
    public abstract class NullableEnumToBoolConverter<TEnum> : IValueConverter
        where TEnum : struct, Enum
    {
        protected abstract TEnum TrueValue { get; }
        protected abstract TEnum FalseValue { get; }

        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) =>
            value is TEnum enumValue && enumValue.Equals(TrueValue);

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) =>
            value switch
            {
                true => TrueValue,
                false => FalseValue,
                _ => null
            };
    }
}
