/*
 * Renders date-only text for a DateTime, converting a UTC value to local time first so the day
 * shown follows the local time zone rather than UTC.
 */
using System;
using System.Globalization;
using Pelberia.Client;
using Avalonia.Data;

namespace Pelberia.Editor.View.ValueConverters
{
    public class DateToLocalStringConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTimeValue)
            {
                // convert UTC time to local
                if (dateTimeValue.Kind == DateTimeKind.Utc)
                {
                    // Values of Local or Unspecified kind are rendered as they are; only UTC
                    // values are shifted.
                    value = dateTimeValue.ToLocalTime();
                }
            }

            return CommonDataRendererHelper.DateRenderer(value, culture);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edits to the text never write back to the source.
            return BindingOperations.DoNothing;
        }
    }
}
