/*
 * Disables cells that the shape's region covers by more than ten pixels, and can also blank their
 * type and group and clear their tag.
 */
namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class DisabledCellsMetadata : CellsMetadataBase
    {
        public DisabledCellsMetadata()
        {
            RemoveCellType = false;
            RemoveCellGroup = false;
        }

        public bool RemoveCellGroup { get; set; }
        public bool RemoveCellType { get; set; }
        public bool
 RemoveCellTag { get; set; }

        public override void ProcessCellInRegion(CellInRegionInfo cell)
        {
            // MatchCount must exceed 10, so a cell with exactly 10 matching pixels stays enabled
            // and unchanged.
            if (cell.MatchCount > 10)
            {
                cell.Cell.IsEnabled = false;
                if (RemoveCellType)
                    cell.Cell.CellType = "";
                if (RemoveCellGroup)
                    cell.Cell.CellGroup = "";
                if (RemoveCellTag)
                    cell.Cell.Tag = null;
            }
        }
    }
}
