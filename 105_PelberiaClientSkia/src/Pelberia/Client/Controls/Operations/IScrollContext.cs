using SkiaSharp;

namespace Pelberia.Client.Controls.Operations
{
    /// <summary>
    /// Provides scrolling information for a scrollable context.
    /// </summary>
    public interface IScrollContext
    {
        /// <summary>
        /// Gets or sets the horizontal scroll position.
        /// </summary>
        double HorizontalOffset { get; set; }

        /// <summary>
        /// Gets or sets the vertical scroll position.
        /// </summary>
        double VerticalOffset { get; set; }
    }

    /// <summary>
    /// Provides scrolling actions for a scrollable context.
    /// </summary>
    public interface IScrollableContext : IScrollContext
    {
        /// <summary>
        /// Scrolls the context to the specified offsets.
        /// </summary>
        /// <param name="horizontalOffset">
        /// The target horizontal offset. If null, the horizontal offset remains unchanged.
        /// </param>
        /// <param name="verticalOffset">
        /// The target vertical offset. If null, the vertical offset remains unchanged.
        /// </param>
        void ScrollTo(double? horizontalOffset = null, double? verticalOffset = null);
    }
}
