/*
 * Picks one of two brushes depending on whether the bound value is empty. Both brushes are direct
 * Avalonia properties, so they can be set or bound in markup. Convert reads whichever brush is
 * current when it runs.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace TelvaRia.App.Converters
{
    public class ObjectToBrushConverter : AvaloniaObject, IValueConverter
    {
        public static readonly DirectProperty<ObjectToBrushConverter, IBrush?> NotNullValueProperty =
            AvaloniaProperty.RegisterDirect<ObjectToBrushConverter, IBrush?>(
                nameof(NotNullValue),
                c => c.NotNullValue,                
                (c, v) => c.NotNullValue = v);

        public static readonly DirectProperty<ObjectToBrushConverter, IBrush?> NullValueProperty =
            AvaloniaProperty.RegisterDirect<ObjectToBrushConverter, IBrush?>(
                nameof(NullValue),
                c => c.NullValue,                
                (c, v) => c.NullValue = v);

        /// <summary>
        /// Written only through SetAndRaise, so changes raise property-change notification.
        /// </summary>
        private IBrush? _notNullValue;
        public IBrush? NotNullValue
        {
            get => _notNullValue;
            set => SetAndRaise(NotNullValueProperty, ref _notNullValue, value);
        }

        private IBrush? _nullValue;
        public IBrush? NullValue
        {
            get => _nullValue;
            set => SetAndRaise(NullValueProperty, ref _nullValue, value);
        }

        public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo culture)
        {
            // A value counts as empty when it is null or its ToString result is empty. An empty
            // string gets NullValue, while the number 0 gets NotNullValue.
            return value is null || (value.ToString() == string.Empty)
                ? NullValue 
                : NotNullValue;
        }

        public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
