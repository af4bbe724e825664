/*
 * Column converter that renders a game clock value as text through
 * CommonDataRendererHelper.ClockRenderer in the given culture; converting back yields null, so
 * edited text is not parsed back into a clock value.
 */
using System;
using System.Globalization;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.View.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    public class GameClockToStringConverter : BaseColumnValueConverter, IGameClockToStringConverter
    {
        public override object Convert(object value, CultureInfo culture)
        {
            return CommonDataRendererHelper.ClockRenderer(value, culture);
        }

        public override object ConvertBack(object value, CultureInfo culture)
        {
            return null;
        }
    }
}
