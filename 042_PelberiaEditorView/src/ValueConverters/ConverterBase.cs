/*
 * Abstract bases that let a converter class derive from a class instead of implementing Avalonia's
 * IValueConverter or IMultiValueConverter directly; every member is abstract, so each subclass
 * supplies both directions itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    public abstract class ConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// The multi-value form receives the bound values as a list in binding order and returns an
    /// array from ConvertBack.
    /// </summary>
    public abstract class MultiConverterBase : IMultiValueConverter
    {
        public abstract object Convert(IList<object?> values, Type targetType, object parameter, CultureInfo culture);

        public abstract object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }
}
