using System;
using System.Globalization;
using Pelberia.Editor.ViewModel.Media;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Formats a <see cref="double"/> playback rate through
    /// <see cref="PlaybackRateDisplayFormatter"/>.
    /// The optional parameter "NoSuffix" drops the "×" (for text prefixed with its own
    /// typographic sign).
    /// </summary>
    public sealed class PlaybackRateFormatConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-double values, including null and other numeric types, show as empty text.
            if (!(value is double rate))
            {
                return string.Empty;
            }

            // The parameter match is exact and case-sensitive; any other parameter keeps the
            // suffix.
            var includeSuffix = !string.Equals(parameter as string, "NoSuffix", StringComparison.Ordinal);
            return PlaybackRateDisplayFormatter.Format(rate, includeSuffix);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
