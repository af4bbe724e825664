/*
 * Declares two-way value conversion that takes a target type, a parameter and a culture.
 */
using System.Globalization;

namespace Pelberia.Client;

public interface IValueConverterCommon
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}
