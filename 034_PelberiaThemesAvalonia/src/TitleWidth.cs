using System.Globalization;

namespace Pelberia.Themes.Avalonia
{
    /// <summary>
    /// A header title width: Value pixels taken from the parent's width, or a fraction of it.
    /// In markup "440" is 440 pixels and "25%" a quarter of the parent.
    /// </summary>
    public readonly record struct TitleWidth(double Value, SizingUnitType GridUnitType)
    {
        public static TitleWidth Parse(string text)
        {
            text = text.Trim();
            return text.EndsWith('%')
                ? new TitleWidth(double.Parse(text[..^1], CultureInfo.InvariantCulture) / 100, SizingUnitType.PercentageFromParent)
                : new TitleWidth(double.Parse(text, CultureInfo.InvariantCulture), SizingUnitType.PixelFromParent);
        }
    }
}
