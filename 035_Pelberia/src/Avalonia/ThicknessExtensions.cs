/*
 * Returns a copy of a Thickness with only its top edge replaced.
 */
namespace Avalonia;

public static class ThicknessExtensions
{
    public static Thickness WithTop(this Thickness thickness, double value)
    {
        return new Thickness(thickness.Left, value, thickness.Right, thickness.Bottom);
    }
}
