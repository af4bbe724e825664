/*
 * Appends a loading marker to a text while data loads: "Games" with true gives "Games ...", and
 * with false stays "Games". Any values other than a string followed by a bool yield null.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class StringWithLoaderConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values is not { Count: 2 } ||
                values[0] is not string text ||
                values[1] is not bool dataIsLoading)
            {
                return null;
            }

            return !dataIsLoading 
                ? text 
                : $"{text} ...";
        }
    }
}
