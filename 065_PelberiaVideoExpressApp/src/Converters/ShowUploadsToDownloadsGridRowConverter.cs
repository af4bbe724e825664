/*
 * Maps a boolean to a grid row: false gives row 1, while true or any value that is not a boolean
 * gives row 2.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace Pelberia.VideoExpress.App.Converters
{
    public class ShowUploadsToDownloadsGridRowConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                if (!b)
                {
                    return 1;
                }
            }

            return 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works one way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
