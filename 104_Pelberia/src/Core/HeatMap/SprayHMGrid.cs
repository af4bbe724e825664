using Avalonia;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// This class purpose is to add certain methods specifics to this HM Grid
    /// </summary>
    public class SprayHMGrid : HMGrid
    {
        /// <summary>
        /// Converts points from units to pixels in the HM Grid
        /// </summary>
        /// <param name="startPoint">Start point for ball path</param>
        /// <param name="endPoint">End point for ball path</param>
        /// <param name="old">Whether to use the old heat map conversion</param>
        /// <returns>Converted point</returns>
        public Point FromUnitsToPixelsForSprayChart(Point startPoint, Point endPoint, bool old)
        {
            // The old path ignores the start point and converts only the end point.
            if (old) return FromUnitsToPixels(endPoint);
            return ConvertRelativePointFromRectToOtherForSprayChart(startPoint, endPoint, InputSettings.BoundsInUnits, OutputSettings.InnerRect);
        }

        /// <summary>
        /// Converts point from one rectangle to another (pixel->pixel)
        /// </summary>
        /// <param name="startPoint">Start point for ball path</param>
        /// <param name="endPoint">End point for ball path</param>
        /// <param name="from">Rectangle to compute from (InputSettings.BoundsInUnits)</param>
        /// <param name="to">Rectangle to compute to (OutputSettings.InnerRect)</param>
        /// <returns>Converted point</returns>
        protected Point ConvertRelativePointFromRectToOtherForSprayChart(Point startPoint, Point endPoint, Rect from, Rect to)
        {
            Point fromStart = FromUnitsToPixels(startPoint);
            Point fromEnd = FromUnitsToPixels(endPoint);

            double toWidth = to.Width;
            // This scales the output height by how far the unit center sits from the top. For
            // example, SpraySystem has a center Y of 37 and a height of 100, giving 0.74 of
            // to.Height.
            double toSprayChartHeight = to.Height * from.Center.Y * 2 / from.Height;
            double coeff = toSprayChartHeight / toWidth;
            // This is a fixed extension of 5 units for every 400 pixels of input width. For
            // example, a 300 pixel width gives 3.75.
            double extraLength_Units = 5.0 * InputSettings.BoundsInPixels.Width / 400.0;

            Point pointExtraLength = endPoint * coeff * extraLength_Units;
            Point showingVector = new Point(
                fromEnd.X - fromStart.X,
                fromStart.Y - fromEnd.Y
            );

            Point affectToEndPoint = showingVector - pointExtraLength;

            // Y is added here to undo the flip applied when the vector was built.
            return new Point(
                fromEnd.X - affectToEndPoint.X,
                fromEnd.Y + affectToEndPoint.Y
            );
        }
    }
}
