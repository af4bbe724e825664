using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Turns a routed event's arguments into the data context of the element the event came from,
    /// so a command bound to the event gets the item under the pointer as its parameter.
    /// </summary>
    public class RoutedEventArgsToSourceDataContextConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return (value as RoutedEventArgs)?.Source is StyledElement source ? source.DataContext : null;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
