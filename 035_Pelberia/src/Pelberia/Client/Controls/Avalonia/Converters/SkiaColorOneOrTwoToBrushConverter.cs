using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// Builds a brush from the first SKColor found in slot 0 or slot 1.
    /// </summary>
    public class SkiaColorOneOrTwoToBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// Prefers SKColor; falls back to Brush (including DynamicResource-resolved styling brushes, e.g. AppOutline).
        /// </summary>
        public object? Convert(
            IList<object?> values,
            Type targetType,
            object? parameter,
            CultureInfo culture)
        {
            // SKColor.Empty is fully transparent, so when no colour and no brush arrives the
            // result is an invisible brush, never null.
            var skiaColor = SKColor.Empty;

            // Prefer direct SKColor, then a second SKColor (legacy style stacks)
            if (values.ElementAtOrDefault(0) is SKColor first)
                skiaColor = first;
            else if (values.ElementAtOrDefault(1) is SKColor second)
                skiaColor = second;
            else
            {
                // Not an SKColor pair; accept any Brush (e.g. VisualEditor uses AppOutline -> DynamicResource -> IBrush).
                if (values.ElementAtOrDefault(1) is IBrush brush)
                    return brush;
            }

            return new SolidColorBrush
            {
                Color = Color.FromArgb(
                skiaColor.Alpha,
                skiaColor.Red,
                skiaColor.Green,
                skiaColor.Blue)
            };
        }
    }
}
