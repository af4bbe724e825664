namespace Pelberia.Client.Skia.Shapes.Enums;

/// <summary>
/// Direction an arrow shape points in.
/// Enables all 6 directional arrow variants.
/// </summary>
public enum ArrowDirection
{
    /// <summary>
    /// Right is 0, so an unset direction points Right.
    /// </summary>
    Right,
    Left,
    Up,
    Down,
    LeftRight,
    UpDown,
}
