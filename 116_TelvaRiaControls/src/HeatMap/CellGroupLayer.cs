/*
 * Highlights the grid cells whose CellGroup string equals this layer's CellGroup value.
 */
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap;

public class CellGroupLayer : SpecificCellsDrawLayer
{
    public string CellGroup { get; set; } 


    protected override bool IsCellNeedToBeDrawn(HeatMapPossitionGridCell cell)
    {
        return cell.CellGroup == CellGroup;
    }
}
