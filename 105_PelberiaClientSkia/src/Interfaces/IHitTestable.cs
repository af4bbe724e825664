using SkiaSharp;

using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Skia.Interfaces
{
    /// <summary>
    /// Represents an object that can determine whether a point hits it.
    /// </summary>
    public interface IHitTestable
    {
        /// <summary>
        /// Determines if a point hits the object.
        /// </summary>
        /// <param name="location">The point to test.</param>
        /// <param name="partHit">The UI part that was hit.</param>
        /// <returns>True if the point is within the bounds of the UI; otherwise, false.</returns>
        bool HitTest(SKPoint location, out ShapePartHit partHit);
    }
}
