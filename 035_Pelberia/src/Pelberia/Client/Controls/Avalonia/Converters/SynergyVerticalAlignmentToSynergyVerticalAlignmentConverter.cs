/*
 * Maps the Pelberia layout VerticalAlignment to Avalonia's VerticalAlignment, one way only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using VerticalAlignment = Pelberia.Client.Skia.Layout.VerticalAlignment;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class SynergyVerticalAlignmentToSynergyVerticalAlignmentConverter: IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is VerticalAlignment textAlign)
            {
                switch (textAlign)
                {
                    case VerticalAlignment.Top:
                        return global::Avalonia.Layout.VerticalAlignment.Top; //Align Top
                    case VerticalAlignment.Center:
                        return global::Avalonia.Layout.VerticalAlignment.Center; //Align Middle
                    case VerticalAlignment.Bottom:
                        return global::Avalonia.Layout.VerticalAlignment.Bottom; //Align Bottom
                }
            }

            // Null, other types and any member other than Top, Center and Bottom all end as
            // Stretch, so the element fills its slot.
            return global::Avalonia.Layout.VerticalAlignment.Stretch;
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
