namespace Pelberia.Client.Skia.Primitives;
/// <summary>
/// Represents the functionality to identify the hit area of the sizing and manipulation adorner.
/// </summary>
public enum ShapePartHit
{
    /// <summary>
    /// None is the default and means nothing was hit.
    /// </summary>
    None,
    Inside,
    TopLeftCorner,
    Top,
    TopRightCorner,
    Right,
    BottomRightCorner,
    Bottom,
    BottomLeftCorner,
    Left,
    Thumb,
    ControlPoint,
    Rotator,

    /// <summary>
    /// Indicates a coordinates hits in an "inflated rect" area of a shape. Used for easier detection of narrow shapes.
    /// </summary>
    InflatedHitArea,
    /// <summary>
    /// A hit on one point of a multi-point line.
    /// </summary>
    MultilinePoint
}
