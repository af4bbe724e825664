using SkiaSharp;

using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;


namespace Pelberia.Client.Skia.Interfaces
{
    /// <summary>
    /// Contract for the canvas view that does hit testing and handles invalidation on behalf of its
    /// shapes.
    /// </summary>
    public interface ICanvasVisualControl
    {
        /// <summary>
        /// Retrieves the <see cref="INativeHost"/> for the current host platform. 
        /// </summary>
        INativeHost PlatformService { get; }

        /// <summary>
        /// Retrieve information whether the given point is within the bounds of the given shape.
        /// <br />
        /// (!) <b>Note</b>: Use <see cref="GetHitShape"/> for standard mouse operations as it is optimized,
        /// checking only those shapes whose bounds contain the point, hereby providing a priority for the hittest.
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        bool IsHitTestOnShape(IShape shape, SKPoint location);

        /// <summary>
        /// Retrieves the 'first' shape in the QueryPool (internal managed list of all shapes) or those held in the currently opened Frame
        /// respectively, whose bounds contain the given point adhering to their z-order.
        /// <br/>
        /// If no shape is found at the specified location (i.e., no shape bounds contain the location),
        /// it attempts to find a ShotChart shape whose hit area contains the location instead.
        /// The returned shape may not be the topmost one in the resulting clash.
        /// <br />
        /// In addition, the corresponding location relative to the shape is injected into <see cref="ShapePartHit"/>, providing also the click-range check.
        /// </summary>
        /// <param name="location">Point device coordinates</param>
        /// <param name="hitPoint">relative shape hit location <see cref="ShapePartHit"/></param>
        /// <returns>The first shape in the Last-In-First-Out ascending sorting order if any bounds contain the location, or null otherwise.</returns>
        IShape GetHitShape(SKPoint location, out ShapePartHit hitPoint);

        /// <summary>
        /// Triggers the redraw of the visual element. Must be executed on the UI thread.
        /// </summary>
        void InvalidateVisual();

        /// <summary>
        /// Triggers the recalculation of the element's size and arrangement without a full redraw.
        /// Must be executed on the UI thread.
        /// </summary>
        void InvalidateLayout();

    }
}
