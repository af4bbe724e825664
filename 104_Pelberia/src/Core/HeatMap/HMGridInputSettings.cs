using Avalonia;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// Determines the settings for an HMGrid definition. These are computed at instansiation time (for example, they cannot be changed after the object exits a constructor)
    /// </summary>
    public class HMGridInputSettings
    {
        /// <summary>
        /// Creates a new instance of the input settings for the framework
        /// </summary>
        /// <param name="cellsPadding">Padding of each cell in units</param>
        /// <param name="rowHeights">Height of each cell in units in each row (defines the number of rows as well)</param>
        /// <param name="colWidths">Width of each cell in units in each col (defines the number of cols as well)</param>
        /// <param name="boundsInPixels">The bounds of the heatmap in pixel units. This coordinate system is assumed to be positive X and Y down</param>
        /// <param name="padding">Padding of the heatmap from all points</param>
        /// <param name="boundsInUnits">The bounds of the heatmap in unit values (this can literally be centered at 0, or any other origin point. Facilitates X and Y translations</param>
        public HMGridInputSettings(Thickness cellsPadding, double[] rowHeights, double[] colWidths, Rect boundsInPixels, Thickness padding, Rect boundsInUnits, bool unitsInVisualXY = false)
        {
            // The arrays are stored by reference, not copied. Changing them later alters the
            // layout while RowCount and ColCount stay the same.
            CellsPaddingUnits = cellsPadding;
            RowHeightUnits = rowHeights;
            ColWidthUnits = colWidths;
            // The row and column counts come from the array lengths, so passing null throws.
            RowCount = rowHeights.Length;
            ColCount = colWidths.Length;
            BoundsInPixels = boundsInPixels;
            BoundsInUnits = boundsInUnits;
            Padding = padding;
            UnitsInVisualCoordinates = unitsInVisualXY;
        }

        /// <summary>
        /// Creates a new instance of the input settings for the framework
        /// </summary>
        /// <param name="rowCount">Number of rows in the heatmap, as an alternative to defining the heights of the rows discretely</param>
        /// <param name="colCount">Number of cols in the heatmap, as an alternative to defining the heights of the rows discretely</param>
        /// <param name="boundsInPixels">The bounds of the heatmap in pixel units. This coordinate system is assumed to be positive X and Y down</param>
        /// <param name="padding">Padding of the heatmap from all points</param>
        /// <param name="boundsInUnits">The bounds of the heatmap in unit values (this can literally be centered at 0, or any other origin point. Facilitates X and Y translations</param>
        public HMGridInputSettings(int rowCount, int colCount, Rect boundsInPixels, Thickness padding, Rect boundsInUnits, bool unitsInVisualXY = false)
        {
            // With this constructor the row heights, column widths and cell padding are left null
            // or at their defaults. WithBoundsInPixels uses that to choose which constructor to
            // call again.
            RowCount = rowCount;
            ColCount = colCount;
            BoundsInPixels = boundsInPixels;
            BoundsInUnits = boundsInUnits;
            Padding = padding;
            UnitsInVisualCoordinates = unitsInVisualXY;
        }

        /// <summary>
        /// Creates a new HMGridInputSettings with the provided bounds.
        /// </summary>
        /// <param name="bounds">New bounds to set on the instance</param>
        /// <returns>New instance of the object</returns>
        public HMGridInputSettings WithBoundsInPixels(Rect bounds)
        {
            // An empty row heights array falls back to the count-based constructor, which drops
            // the cell padding and column widths.
            if (RowHeightUnits != null && RowHeightUnits.Any())
            {
                return new HMGridInputSettings(CellsPaddingUnits, RowHeightUnits, ColWidthUnits, bounds, Padding, BoundsInUnits, UnitsInVisualCoordinates);
            }
            return new HMGridInputSettings(RowCount, ColCount, bounds, Padding, BoundsInUnits, UnitsInVisualCoordinates);
        }

        /// <summary>
        /// Padding that is placed between each cell
        /// </summary>
        public Thickness CellsPaddingUnits { get; }

        /// <summary>
        /// Row hieghts in units that are computed again get the bounds of the heatmap (including padding)
        /// </summary>
        public double[] RowHeightUnits { get; }

        /// <summary>
        /// Col widhts in units that are computed against the bounds of the heatmap (including padding)
        /// </summary>
        public double[] ColWidthUnits { get; }

        /// <summary>
        /// Number of rows into which the heatmap is divided
        /// </summary>
        public int RowCount { get; }

        /// <summary>
        /// Number of cols into which the heatmap is divided
        /// </summary>
        public int ColCount { get; }

        /// <summary>
        /// The bounds in visual pixel units that define the usable space for the heatmap
        /// </summary>
        public Rect BoundsInPixels { get; }

        /// <summary>
        /// Padding added between the BoundsInPixels and the actual usable heatmap area
        /// </summary>
        public Thickness Padding { get; }

        /// <summary>
        /// The bounds in unit (ImageSpace) coordinates (can start where ever)
        /// </summary>
        public Rect BoundsInUnits { get; }

        /// <summary>
        /// Defines when the units are being represented in the visual pixel coordinate system (Flips the Y axis). Units are typically
        /// given X-Right, Y-Up, in which case their UnitsInVisualCoordinates is false. If the units are provided in positive X right, Y down
        /// then this value is true to convert them.
        /// </summary>
        public bool UnitsInVisualCoordinates { get; }

        /// <summary>
        /// Given another settings, computes the differences between the two.
        /// </summary>
        /// <param name="sett">Settings to compare against</param>
        /// <returns>Property names that are not the same in one computed against another</returns>
        public IEnumerable<string> ChangedPropertiesFrom(HMGridInputSettings sett)
        {
            // Cell padding, row heights, column widths and UnitsInVisualCoordinates are not
            // compared. A change only in those reports nothing.
            if (RowCount != sett.RowCount)
                yield return nameof(RowCount);

            if (ColCount != sett.ColCount)
                yield return nameof(ColCount);

            if (BoundsInPixels != sett.BoundsInPixels)
                yield return nameof(BoundsInPixels);

            if (Padding != sett.Padding)
                yield return nameof(Padding);

            if (BoundsInUnits != sett.BoundsInUnits)
                yield return nameof(BoundsInUnits);
        }
    }

}
