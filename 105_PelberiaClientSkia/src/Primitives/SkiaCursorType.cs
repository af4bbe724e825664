/*
 * Platform-neutral cursor kinds, returned by GetCursor on shape operations and accepted by
 * INativeHost.SetCursor.
 */
namespace Pelberia.Client.Skia.Primitives;

public enum SkiaCursorType
{
    Arrow,
    Hand,
    ResizeHorizontal,
    ResizeVertical,
    ResizeDiagonalRight,
    ResizeDiagonalLeft,
    DragMove,
    Move,
    Cross,
    LaserDot,
    DragCopy,
    Ibeam,
}
