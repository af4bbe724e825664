/*
 * Sets the CellType string on each cell the shape's region covers, replacing any earlier type.
 */
namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class CellsTypeMetadata : CellsMetadataBase
    {
        public string CellType { get; set; }

        public override void ProcessCellInRegion(CellInRegionInfo cell)
        {
            cell.Cell.CellType = CellType;
        }
    }
}
