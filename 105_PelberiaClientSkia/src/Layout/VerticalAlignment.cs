/*
 * Vertical placement within the available space: top, center or bottom.
 */
namespace Pelberia.Client.Skia.Layout;
public enum VerticalAlignment
{
    Top,
    Center,
    Bottom
}
