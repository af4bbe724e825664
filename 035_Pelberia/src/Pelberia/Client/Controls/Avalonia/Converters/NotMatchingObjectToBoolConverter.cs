using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// True when the bound value differs from the converter parameter (e.g. a count that is not
    /// zero, an action key that is not None).
    /// </summary>
    public class NotMatchingObjectToBoolConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return !Equals(value, parameter);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
