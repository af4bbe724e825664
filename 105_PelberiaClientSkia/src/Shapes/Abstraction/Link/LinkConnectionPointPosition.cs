/*
 * Where a link attaches on a shape: one of four sides, or detached.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction.Link;

public enum LinkConnectionPointPosition
{
    Top,
    Bottom,
    Left,
    Right,
    Detached,
}
