/*
 * Renders durations as text through CommonDataRendererHelper.TimeSpanRenderer, using
 * PreferredFormat and DecimalPlaces, and parses such text back into milliseconds. When rendering
 * gives null, the DefaultValue setting decides what is shown instead. Derived converters can
 * compare against that same default through GetDefaultValue.
 */
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Interfaces;
using static Pelberia.Editor.Model.Constants;
using Pelberia.Editor.View.Converters;
using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class TimeSpanToStringConverter : BaseColumnValueConverter, ITimeSpanToStringConverter, IDurationToStringConverter, ITimeSpanToStringWithHundredsConverter
    {
        public enum DefaultValueType
        {
            NotAvailable,
            Empty,
            Zeros
        }

        public DurationDecimalPlaces DecimalPlaces { get; set; } = DurationDecimalPlaces.One;

        public DefaultValueType DefaultValue { get; set; }

        public override object Convert(object value,     CultureInfo culture)
        {
            return CommonDataRendererHelper.TimeSpanRenderer( value, culture, true, PreferredFormat, DecimalPlaces ) ?? GetDefaultValue( culture );
        }

        public override object ConvertBack(object value, CultureInfo culture)
        {
            // Text that parses becomes its whole milliseconds as ulong, so 1.5 seconds gives 1500
            // and fractions of a millisecond are dropped; unparseable or null input gives 0.
            if ((value as string ?? value?.ToString()).TryParseTimeSpan( culture, out var time ))
            {
                return (ulong) time.TotalMilliseconds;
            }

            return 0UL;
        }

        /// <summary>
        /// The format that should be used upon conversion
        /// </summary>
        public string PreferredFormat { get; set; }

        protected object GetDefaultValue( CultureInfo culture )
        {
            object value = DefaultValue switch
            {
                DefaultValueType.NotAvailable => CommonTexts.NotAvailable,
                DefaultValueType.Empty => string.Empty,
                DefaultValueType.Zeros => Convert( 1.00, culture ),
                _ => throw new ArgumentOutOfRangeException( $"Unhandled {DefaultValue}" )
            };
            return value;
        }
    }
}
