/*
 * Splits an SKColor into one channel byte or its hex text for editing, and rebuilds a color from
 * an edited channel or hex string. The string parameter picks the part: "R", "G", "B" or "Hex".
 * Convert stores the last color it received in an instance field, and ConvertBack builds on that
 * stored color. An edit therefore keeps the other channels only if Convert ran first on the same
 * converter instance.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class ColorToComponentConverter : IValueConverter
    {
        private SKColor _color;

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            string colorComponent = (string)parameter!;

            if (value == null)
            {
                return (byte) 0;
            }

            // Kept so that ConvertBack can copy the untouched channels and the alpha from it.
            _color = (SKColor)value!;

            switch (colorComponent)
            {
                case "R":
                    return _color.Red;
                case "G":
                    return _color.Green;
                case "B":
                    return _color.Blue;
                case "Hex":
                    return _color.ToString();
                default:
                    return null;
            }
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            string colorComponent = (string)parameter!;

            if (colorComponent.Equals("Hex"))
            {
                if (SKColor.TryParse((string)value!, out var hexColor))
                {
                    return hexColor;
                }
            }
            else
            {
                if (byte.TryParse((string)value!, out var newValue))
                {
                    switch (colorComponent)
                    {
                        case "R":
                            return new SKColor(newValue, _color.Green, _color.Blue,
                                _color.Alpha);
                        case "G":
                            return new SKColor(_color.Red, newValue, _color.Blue,
                                _color.Alpha);
                        case "B":
                            return new SKColor(_color.Red, _color.Green, newValue,
                                _color.Alpha);
                        default:
                            return null;
                    }
                }
            }
            // Reached when the hex string or the byte text fails to parse, so the last converted
            // color comes back unchanged; for example "300" fails byte parsing and leaves the
            // color as it was.
            return _color;
        }
    }
}
