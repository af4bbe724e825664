/*
 * Column converter that renders a game date through the shared date renderer with the given
 * culture; ConvertBack hands the edited value back unchanged instead of parsing it into a date.
 */
using System;
using System.Globalization;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.View.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    public class GameDateToStringConverter : BaseColumnValueConverter, IGameDateToStringConverter
    {
        public override object Convert(object value, CultureInfo culture)
        {
            return CommonDataRendererHelper.DateRenderer(value, culture);
        }

        public override object ConvertBack(object value, CultureInfo culture)
        {
            return value;
        }
    }
}
