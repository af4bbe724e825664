/*
 * Returns true when the first two values of a multi-binding are equal; at least two values must be
 * bound.
 */
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Controls.ViewModels;
using Pelberia.Themes.Avalonia;
using Avalonia.Skia;
using SkiaSharp;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public  class ObjectsMatchConverter : IMultiValueConverter
    {
        public object Convert(
            IList<object?> values,
            Type targetType,
            object? parameter,
            CultureInfo culture)
        {
            var o1 = values[0];
            var o2 = values[1];

            // Object.Equals gives true for two nulls, for the same reference, or when the first
            // value's Equals accepts the second; boxed numbers and colors compare by value.
            return Object.Equals(o1, o2);
        }
    }
}
