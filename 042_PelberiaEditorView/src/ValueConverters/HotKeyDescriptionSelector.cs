/*
 * Formats hot-key descriptions for display. The single-value form only calls ToString. The
 * multi-value form takes the description from the first value and a hold flag from the second, and
 * adds "Hold " when the flag is set. HotKeyDescriptionToForegroundConverter picks its brush by
 * whether the description is "None".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.ValueConverters
{
    public class HotKeyDescriptionSelector : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Shared with HotKeyDescriptionToSegmentsConverter, which strips this exact prefix again.
        /// </summary>
        internal const string HoldPrefix = "Hold ";

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            return value.ToString();
        }

        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            var text = values.Count > 0 ? values[0]?.ToString() : null;
            // The flag counts only if a second value exists and is a boxed true; anything else
            // means no hold.
            bool holdFlag = values.Count > 1 && values[1] is bool flagValue && flagValue;

            if (string.IsNullOrWhiteSpace(text) || string.Equals(text, "None", StringComparison.Ordinal))
                return text;

            // The StartsWith check keeps an already prefixed text from becoming "Hold Hold ...".
            if (holdFlag && !text.StartsWith(HoldPrefix, StringComparison.Ordinal))
                return HoldPrefix + text;

            return text;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class HotKeyDescriptionToForegroundConverter : IMultiValueConverter
    {
        public IBrush ActiveBrush { get; set; }
        public IBrush NonActiveBrush { get; set; }

        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only the exact text "None" selects NonActiveBrush; any other description, including
            // an empty one, gets ActiveBrush.
            return values[0].ToString() == "None" ? NonActiveBrush : ActiveBrush;
        }

        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
