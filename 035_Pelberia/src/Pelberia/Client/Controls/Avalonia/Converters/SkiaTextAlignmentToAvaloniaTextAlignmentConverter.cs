/*
 * Maps a SkiaSharp text alignment to the matching Avalonia text alignment, one way only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class SkiaTextAlignmentToAvaloniaTextAlignmentConverter: IValueConverter
    {
        /// <inheritdoc />
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Input that is null or not an SKTextAlign skips the switch and ends as Left.
            if (value is SKTextAlign skTextAlign)
            {
                // Each SKTextAlign member maps to its Avalonia namesake; a value outside them,
                // such as one cast from an integer, becomes Justify.
                switch (skTextAlign)
                {
                    case SKTextAlign.Center:
                        // The global:: prefix keeps Avalonia from resolving to the enclosing
                        // Pelberia.Client.Controls.Avalonia namespace.
                        return global::Avalonia.Media.TextAlignment.Center; //Align Horizontal Center
                    case SKTextAlign.Left:
                        return global::Avalonia.Media.TextAlignment.Left; //Align Horizontal Left
                    case SKTextAlign.Right:
                        return global::Avalonia.Media.TextAlignment.Right; //Align Horizontal Right
                    default:
                        return global::Avalonia.Media.TextAlignment.Justify;
                }
            }

            // Default should never happen
            return global::Avalonia.Media.TextAlignment.Left;
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
