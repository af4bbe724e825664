/*
 * Picks a data grid cell's background: a cell with content keeps its own Background, while an
 * empty cell or any value that is not a cell gets the converter parameter, or Transparent without
 * one.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace Pelberia.VideoExpress.App.Converters
{
    public class DataGridCellNoBackgroundIfNoContextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value is DataGridCell cell && cell.Content != null)
            {
                return cell.Background;
            }
            return (parameter ?? Brushes.Transparent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works one way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
