/*
 * A size is given either in pixels or as a percentage, both relative to the parent.
 */
namespace Pelberia.Themes.Avalonia
{
    public enum SizingUnitType
    {
        PixelFromParent,
        PercentageFromParent
    }
}
