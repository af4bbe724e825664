/*
 * Maps a SkiaSharp text alignment to the matching Avalonia horizontal layout alignment, one way
 * only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class SkiaTextAlignmentToAvaloniaHorizontalAlignmentConverter: IValueConverter
    {
        /// <inheritdoc />
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is SKTextAlign skTextAlign)
            {
                // Left, Center and Right are each matched; any other SKTextAlign value falls
                // through to the unset result below.
                switch (skTextAlign)
                {
                    case SKTextAlign.Center:
                        return HorizontalAlignment.Center; //Align Horizontal Center
                    case SKTextAlign.Left:
                        return HorizontalAlignment.Left; //Align Horizontal Left
                    case SKTextAlign.Right:
                        return HorizontalAlignment.Right; //Align Horizontal Right
                }
            }

            // The global:: prefix is needed because, inside this namespace, a bare Avalonia would
            // resolve to Pelberia.Client.Controls.Avalonia. UnsetValue is also returned for null
            // or other types, and it leaves the property at its default.
            return global::Avalonia.AvaloniaProperty.UnsetValue;
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
