using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class TextTrimConverter : IValueConverter
    {
        /// <summary>
        ///     This Is a method that converts the set text.
        /// </summary>
        /// <param name="value"> a object value. </param>
        /// <param name="targetType"> a type. </param>
        /// <param name="parameter"> a max length value. </param>
        /// <param name="culture"> a globalization culture that is currently used. </param>
        /// <returns> the converted value. </returns>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Non-strings, empty text, a missing or invalid parameter, or text that already fits
            // are all returned unchanged.
            if (value is not string text
                || string.IsNullOrEmpty(text)
                || ParseMaxLength(parameter) is not { } maxLength
                || text.Length <= maxLength)
            {
                return value;
            }

            // With a maximum of 5, "Basketball" becomes "Baske...".
            return text[..maxLength] + "...";
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        ///     This is a helper method that converts
        ///     the object into an integer value for maximal length.
        /// </summary>
        /// <param name="maxLengthParam"> an object value that must be a string. </param>
        /// <returns> the max length. </returns>
        private int? ParseMaxLength(object? maxLengthParam)
        {
            // The cast throws when the parameter is neither null nor a string; null then fails
            // parsing and leaves the text untrimmed.
            return Int32.TryParse((string)maxLengthParam, out int output) ? output : null;
        }
    }
}
