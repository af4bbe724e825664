/*
 * Captures one pointer event over a heat-map layer: the raw and logical positions, two grid cells,
 * and for each control its selection rectangle and selected cells. All values are fixed at
 * construction. The Ctrl and Shift flags are read from the stored PointerEventArgs each time they
 * are accessed.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap.Contracts;

public class MouseInfoHeatMapLayer
{
    public MouseInfoHeatMapLayer(PointerEventArgs mouseEvent, Point mousePoint, Point logicalPoint, HeatMapPossitionGridCell cell, HeatMapPossitionGridCell mousePointCell, IDictionary<Control, Rect> selectionObjectsRects, IDictionary<Control, IEnumerable<HeatMapPossitionGridCell>> selectionObjectsSelectedCells)
    {
        OriginalMouseEvent = mouseEvent;
        MousePoint = mousePoint;
        LogicalPoint = logicalPoint;
        Cell = cell;
        MousePointCell = mousePointCell;
        SelectionObjectsRects = selectionObjectsRects;
        SelectionObjectsSelectedCells = selectionObjectsSelectedCells;
    }


    public bool IsCtrlPressed => OriginalMouseEvent.KeyModifiers.HasFlag(KeyModifiers.Control);

    public bool IsShiftPressed => OriginalMouseEvent.KeyModifiers.HasFlag(KeyModifiers.Shift);

    public HeatMapPossitionGridCell Cell { get; }
    public HeatMapPossitionGridCell MousePointCell { get; }

    public Point LogicalPoint { get; }

    public Point MousePoint { get; }

    public PointerEventArgs OriginalMouseEvent { get; }

    public IDictionary<Control, Rect>? SelectionObjectsRects { get; }

    public IDictionary<Control, IEnumerable<HeatMapPossitionGridCell>>? SelectionObjectsSelectedCells { get; }

    /// <summary>
    /// Builds two lines. The first holds MousePoint with two decimals, then a tab and the
    /// unformatted LogicalPoint. The second holds the cell's own ToString. For example, a mouse X
    /// of 3.456 prints as X=3.46, with the decimal mark of the current culture.
    /// </summary>
    public override string ToString()
    {
        string line1 = string.Format("MousePoint: X={0:0.00};Y={1:0.00}", MousePoint.X, MousePoint.Y) + ";";
        line1 += $"\t LogicalPoint: X={LogicalPoint.X};Y={LogicalPoint.Y};";
        string line2 = string.Format("Cell: {0}", Cell);
        return string.Format("{0}\n{1}", line1, line2);
    }
}
