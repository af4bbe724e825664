/*
 * Prepares a value's text for export by replacing each comma with a semicolon, so "a,b" becomes
 * "a;b"; null stays null, and converting back is not supported.
 */
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.View.Converters;
using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class SynergyStringToExportConverter : BaseColumnValueConverter, IPelberiaStringToExportConverter
    {
        public override object Convert(object value,     CultureInfo culture)
        {
            if (value is null)
            {
                return null;
            }

            return value.ToString()?.Replace(",", ";");
        }

        public override object ConvertBack(object value, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
