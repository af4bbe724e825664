/*
 * Placement along one axis: start, center, end, or stretched to fill.
 */
namespace Pelberia.Client.Skia.Layout;

public enum Alignment
{
    Start,
    Center,
    End,
    Stretch
}
