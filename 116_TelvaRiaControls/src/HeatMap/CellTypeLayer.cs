/*
 * Highlights the grid cells whose CellType string equals this layer's CellType, with null matching
 * null.
 */
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap;

public class CellTypeLayer : SpecificCellsDrawLayer
{
    public string CellType { get; set; } 


    protected override bool IsCellNeedToBeDrawn(HeatMapPossitionGridCell cell)
    {
        return cell.CellType == CellType;
    }
}
