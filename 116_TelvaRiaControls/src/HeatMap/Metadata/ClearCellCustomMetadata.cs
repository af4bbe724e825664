/*
 * Removes the per-cell count tables built by the main-group, group and sub-group rules, selected
 * by three flags, so later group rules start counting from scratch.
 */
using Avalonia;
using Pelberia.Controls.HeatMap.Contracts;
using Avalonia.Controls.Shapes;
using Avalonia.Controls;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class ClearCellCustomMetadata : CellsMetadataBase
    {
        public bool ClearMainGroupMetadata { get; set; }
        public bool ClearGroupMetadata { get; set; }
        public bool ClearSubGroupMetadata { get; set; }

        public override void ProcessElement(IHeatMapLayer layer, RawBitmapData bm, Control fe)
        {
            // No bitmap scan happens here: every cell of the host's position grid is visited
            // regardless of the shape or Type, and ProcessCellInRegion is never reached.
            foreach (var cell in layer.Host.PossitionGrid.AllCells)
            {
                if (ClearMainGroupMetadata)
                    cell.CustomMetadata.Remove("CellMainGroup");
                if (ClearGroupMetadata)
                    cell.CustomMetadata.Remove("CellGroup");
                if (ClearSubGroupMetadata)
                    cell.CustomMetadata.Remove("CellSubGroup");
            }
        }


        public override void ProcessCellInRegion(CellInRegionInfo cell)
        {
        }
    }
}
