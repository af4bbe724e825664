using Avalonia;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// Defines an HMGrid which is essentially a simple collection of cells wrapped up into a grid
    /// </summary>
    public class HMGrid : HMGrid<HMCell>
    {
        /// <summary>
        /// Creates a new cell
        /// </summary>
        /// <param name="cellBounds">Bounds of the cell in their parent's coordinate system</param>
        /// <param name="row">Row the cell belongs to</param>
        /// <param name="col">Column the cell belongs to</param>
        /// <returns>New cell</returns>
        protected override HMCell CreateCell(Rect cellBounds, HMGridRow row, HMGridColumn col)
        {
            // Every cell is owned by this grid, which the row and column filters rely on.
            return new HMCell(this, row, col, cellBounds);
        }
    }
}
