using System.Collections.Generic;

namespace LanvaLix.Operations.PlayerTracking;
/// <summary>
/// Represents the raw result from the API for frame-object-location queries.
/// </summary>
public class CVFrameObjectLocationResult
{
    /// <summary>
    /// Zero-based video frame index for this location sample.
    /// </summary>
    public int FrameIndex { get; set; }
    public CVCoordinates Location { get; set; }
}

/// <summary>
/// BoundingBox is an untyped list of decimals, so the number and order of its values are not
/// enforced here.
/// </summary>
public class CVCoordinates
{
    public List<decimal> BoundingBox { get; set; }
    public decimal X { get; set; }
    public decimal Y { get; set; }
    public decimal Z { get; set; }
}
