/*
 * Holds the pixel layout that HMGrid computes from its input settings: the outer and inner
 * rectangles, the padding around the cells, and each row's and column's size in pixels and in
 * units. The offset helpers add up the sizes of the rows or columns before an index, plus the
 * leading cell padding. This gives a position relative to the inner rectangle's top-left corner.
 */
using System.Linq;
using Avalonia;

namespace Pelberia.Core.HeatMap
{
    public class HMGridOutSettings
    {
        public Rect OuterRect { get; }

        public Rect InnerRect { get; }

        public double[] RowHeight { get; }

        public double[] ColWidth { get; }

        public double[] RowHeightUnits { get; }

        public double[] ColWidthUnits { get; }

        public Thickness CellsPadding { get; }

        public HMGridOutSettings(Rect outerRect, Rect innerRect, Thickness cellsPadding, double[] rowHeight, double[] colWidth, double[] rowHeightUnits, double[] colWidthUnits)
        {
            OuterRect = outerRect;
            InnerRect = innerRect;
            RowHeight = rowHeight;
            ColWidth = colWidth;
            CellsPadding = cellsPadding;
            RowHeightUnits = rowHeightUnits;
            ColWidthUnits = colWidthUnits;
        }

        public double GetColumnWidthOffset(int colIndex)
        {
            if (colIndex == 0) return CellsPadding.Left;
                return CellsPadding.Left + ColWidth.Take(colIndex).Sum();
        }

        public double GetRowHeightOffset(int rowIndex)
        {
            if (rowIndex == 0) return CellsPadding.Top;
                return CellsPadding.Top + RowHeight.Take(rowIndex).Sum();
        }

    }
}
