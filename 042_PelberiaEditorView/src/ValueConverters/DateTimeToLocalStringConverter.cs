/*
 * Turns a DateTime into display text, shifting UTC values to local time first and then choosing
 * the long or short rendering from CommonDataRendererHelper; values that are not a DateTime go to
 * the renderer unchanged.
 */
using System;
using System.Globalization;
using Pelberia.Client;
using Avalonia.Data;

namespace Pelberia.Editor.View.ValueConverters
{
    public class DateTimeToLocalStringConverter : ConverterBase
    {
        /// <summary>
        /// When false, the default, the full renderer is used; set it true for the short form.
        /// </summary>
        public bool UseShortFormat { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                // convert UTC time to local
                if (dateTime.Kind == DateTimeKind.Utc)
                {
                    value = dateTime.ToLocalTime();
                }
            }

            if (UseShortFormat == false)
                return CommonDataRendererHelper.DateTimeRenderer(value, culture);

            return CommonDataRendererHelper.DateTimeShortRenderer(value, culture);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edits to the text never write back to the source.
            return BindingOperations.DoNothing;
        }
    }
}
