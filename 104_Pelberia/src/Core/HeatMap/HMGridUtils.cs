/*
 * Converts points between unit and pixel space using only HMGridInputSettings, without building a
 * grid. GetRealBoundsInPixels recomputes the pixel rectangle the cells occupy. The extension
 * methods pair that rectangle with the unit bounds in a linear mapping that flips Y unless units
 * are in visual coordinates.
 */
using System.Linq;
using Avalonia;

namespace Pelberia.Core.HeatMap;

public static class HMGridUtils
{
    private static double Round(double v) => System.Math.Round(v, 5);
    /// <summary>
    /// Linear mapping between rectangles, rounded to five decimals. The Y flip is its own inverse,
    /// so the same call serves both directions.
    /// </summary>
    public static Point ConvertPointFromRectToOther(Point point, Rect from, Rect to, bool unitsInVisualCoordinates)
    {
        var x = Round((point.X - from.X) / from.Width * to.Width + to.X);
        double y;
        if (unitsInVisualCoordinates)
        {
            y = Round((point.Y - from.Y) / from.Height * to.Height + to.Y);
        }
        else
        {
            y = Round(((from.Height - point.Y + from.Y) / from.Height * to.Height) + to.Y); // points in game settings are from left-bottom corner and y-scale is directed from bottom to top
        }
        return new Point(x, y);
    }
    
    internal static Rect GetRealBoundsInPixels(HMGridInputSettings sett)
    {
        var innerBoundsInPixels = sett.BoundsInPixels.Deflate(sett.Padding);
        double innerHeight;
        double innerWidth;
        // Unit sizes count only when both arrays are present and non-empty. Their sums, plus the
        // unit cell padding, are scaled to pixels, so the result can differ from the padded
        // bounds.
        if (sett.RowHeightUnits != null && sett.RowHeightUnits.Any() && sett.ColWidthUnits != null && sett.ColWidthUnits.Any())
        {
            var hScale = innerBoundsInPixels.Width / sett.BoundsInUnits.Width;
            var vScale = innerBoundsInPixels.Height / sett.BoundsInUnits.Height;
            innerHeight = vScale * (sett.RowHeightUnits.Sum() + sett.CellsPaddingUnits.Top + sett.CellsPaddingUnits.Bottom);
            innerWidth = hScale * (sett.ColWidthUnits.Sum() + sett.CellsPaddingUnits.Left + sett.CellsPaddingUnits.Right);
        }
        else
        {
            // Otherwise each size is floored to whole pixels per cell before multiplying back; for
            // example, 305 px over 3 rows gives 101 * 3 = 303. No cell padding is added in this
            // branch.
            innerHeight = System.Math.Floor(innerBoundsInPixels.Height / sett.RowCount) *
                          sett.RowCount;
            innerWidth = System.Math.Floor(innerBoundsInPixels.Width / sett.ColCount) *
                         sett.ColCount;
        }
        return new Rect(innerBoundsInPixels.X, innerBoundsInPixels.Y,
            innerWidth,
            innerHeight);
    }
    
    public static Point FromUnitsToPixels(this HMGridInputSettings sett, Point point)
    {
        return ConvertPointFromRectToOther(point, sett.BoundsInUnits, GetRealBoundsInPixels(sett), sett.UnitsInVisualCoordinates);
    }

    public static Point FromPixelsToUnits(this HMGridInputSettings sett, Point point)
    {
        return ConvertPointFromRectToOther(point, GetRealBoundsInPixels(sett), sett.BoundsInUnits, sett.UnitsInVisualCoordinates);
    }
}
