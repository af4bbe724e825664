/*
 * Turns two bound flags into a grid row span, returning 1 only when exactly two booleans arrive
 * and both are true.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelberia.VideoExpress.App.Converters
{
    public class ShowUploadsShowDownloadsToRowSpanConverter:IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not booleans are dropped, so fewer than two flags leaves the span at
            // 2. For example, true and false also give 2.
            var list = values.OfType<bool>().ToList();
            if (list.Count == 2)
            {
                if (list.All(b => b))
                {
                    return 1;
                }
            }

            return 2;
        }
    }
}
