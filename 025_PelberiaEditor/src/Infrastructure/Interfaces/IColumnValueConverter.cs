/*
 * Two-way value conversion for a column, using the given culture.
 */
using System.Globalization;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IColumnValueConverter
{
    object Convert(object value, CultureInfo culture);
    object ConvertBack(object value, CultureInfo culture);
}
