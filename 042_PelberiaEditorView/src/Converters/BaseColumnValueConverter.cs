using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// A playlist column's value converter: the columns call it through IColumnValueConverter, and the
/// views use the same instance as a binding converter, where the target type and parameter play no part.
/// </summary>
public abstract class BaseColumnValueConverter : IColumnValueConverter, IValueConverter
{
    public abstract object Convert(object value, CultureInfo culture);

    public abstract object ConvertBack(object value, CultureInfo culture);

    object? IValueConverter.Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => Convert(value!, culture);

    object? IValueConverter.ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => ConvertBack(value!, culture);
}
