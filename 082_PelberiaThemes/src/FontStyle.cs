/*
 * Named font entry of a theme: family name, weight and size.
 */
namespace Pelberia.Themes;

public sealed class FontStyle
{
    public string Key { get; set; }

    public string FontName { get; set; }

    public FontWeight Weight { get; set; }

    public double Size { get; set; }
}
