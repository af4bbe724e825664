/*
 * Gives a data grid cell with content a border of thickness 1 on its right and bottom edges only.
 * An empty cell, or a value that is not a cell, gets zero thickness on every edge.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace Pelberia.VideoExpress.App.Converters
{
    public class DataGridCellNoBorderIfNoContextConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DataGridCell cell && cell.Content != null)
            {
                return new Thickness(0,0, 1, 1);
            }
            return new Thickness(0, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works one way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
