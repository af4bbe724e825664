namespace LanvaLix.Basketball.Courts
{
    public class CourtDefinition : Court
    {
        /// <summary>
        /// Absolute path to SVG file for court background image.
        /// </summary>
        public string SvgDrawing { get; set; } // absolute path to svg file.

        /// <summary>
        /// Court size in the same units as the grid, paired with RowsCount and ColumnsCount.
        /// </summary>
        public uint CourtWidth { get; set; }

        public uint CourtHeight { get; set; }

        public uint RowsCount { get; set; }

        public uint ColumnsCount { get; set; }

        public CourtZoneWithCells[] Zones { get; set; }
    }
}
