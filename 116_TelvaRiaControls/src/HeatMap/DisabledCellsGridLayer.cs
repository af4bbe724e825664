/*
 * Shades every disabled grid cell, then the whole margin band between the grid's InnerRect and
 * OuterRect, so the area outside the usable cells also reads as unavailable. The base pass draws
 * the disabled cells. This override then adds one strip per edge row or column on each side whose
 * margin is positive, plus a corner block wherever two adjacent margins are both positive. Strips
 * take their size and place from the edge cells' Rects. Each rectangle goes through
 * CreateCellElement and PossitionCellElement, so it shares the layer's brushes and 0.3 opacity.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap;

public class DisabledCellsGridLayer: SpecificCellsDrawLayer
{
    /// <summary>
    /// The brushes are set here so InitializeUI finds a non-null brush and draws on first show: a
    /// red fill with a brown outline.
    /// </summary>
    public DisabledCellsGridLayer()
    {
        CellFillBrush = new SolidColorBrush(Colors.Red,1);
        CellStrokeBrush = new SolidColorBrush(Colors.Brown, 1);
    }

    protected override bool IsCellNeedToBeDrawn(HeatMapPossitionGridCell cell)
    {        
        return !cell.IsEnabled;
    }
    protected override void DrawGridCellsUI(Canvas canvas)
    {
        base.DrawGridCellsUI(canvas);

        // DrawCells is checked again because the base pass only returns early and cannot stop this
        // override's margin drawing.
        if (DrawCells)
        {
            // Each margin is measured per side, e.g. OuterRect.X 0 and InnerRect.X 12 give
            // leftWidth 12; a zero or negative result skips that side.
            var leftWidth = (double)((PossitionGrid.InnerRect.X - PossitionGrid.OuterRect.X));
            var rightWidth = (double)((PossitionGrid.OuterRect.Right - PossitionGrid.InnerRect.Right));
            // This is the margin past InnerRect.Bottom, filled after the last row's Rect.Bottom in
            // Y order.
            var topHeight= (double)((PossitionGrid.OuterRect.Bottom - PossitionGrid.InnerRect.Bottom));
            // InnerRect.Y - OuterRect.Y is the margin above row 0 in Y order.
            var bottomHeight = (double)((PossitionGrid.InnerRect.Y - PossitionGrid.OuterRect.Y));

            if (leftWidth > 0)
            {
                for (int i = 0; i < PossitionGrid.Rows; i++)
                {
                    // Cells is indexed [row][column]; each left strip matches its row's first cell
                    // in height and ends at that cell's X.
                    var cell = PossitionGrid.Cells[i][0];
                    var leftCell = CreateCellElement(leftWidth, cell.Rect.Height);
                    PossitionCellElement(leftCell,
                        cell.Rect.X - leftWidth,
                        cell.Rect.Y);
                }
            }
            if (rightWidth > 0)
            {
                for (int i = 0; i < PossitionGrid.Rows; i++)
                {
                    var cell = PossitionGrid.Cells[i][PossitionGrid.Cols - 1];
                    var leftCell = CreateCellElement(rightWidth, cell.Rect.Height);
                    PossitionCellElement(leftCell,
                        cell.Rect.Right,
                        cell.Rect.Y);
                }
            }

            if (bottomHeight > 0)
            {
                for (int i = 0; i < PossitionGrid.Cols; i++)
                {
                    var cell = PossitionGrid.Cells[0][i];
                    var cellElement = CreateCellElement(cell.Rect.Width, bottomHeight);
                    PossitionCellElement(cellElement,
                        cell.Rect.X,
                        cell.Rect.Y - bottomHeight);
                }
            }

            if (topHeight > 0)
            {
                for (int i = 0; i < PossitionGrid.Cols; i++)
                {
                    var cell = PossitionGrid.Cells[PossitionGrid.Rows - 1][i];
                    var cellElement= CreateCellElement(cell.Rect.Width,topHeight);
                    PossitionCellElement(cellElement,
                        cell.Rect.X,
                        cell.Rect.Bottom);
                }
            }

            // Corners are filled only when both neighbouring strips exist, e.g. left 12 and bottom
            // 8 give a 12 by 8 block at the outer corner.
            if (bottomHeight > 0 && leftWidth > 0)
            {
                var cell = PossitionGrid.Cells[0][0];
                var leftCell = CreateCellElement(leftWidth, bottomHeight);
                PossitionCellElement(leftCell,
                    cell.Rect.X - leftWidth,
                    cell.Rect.Y - bottomHeight);
            }

            if (bottomHeight > 0 && rightWidth > 0)
            {
                var cell = PossitionGrid.Cells[0][PossitionGrid.Cols - 1];
                var leftCell = CreateCellElement(rightWidth, bottomHeight);
                PossitionCellElement(leftCell,
                    cell.Rect.Right,
                    cell.Rect.Y - bottomHeight);
            }
            if (topHeight > 0 && leftWidth > 0)
            {
                var cell = PossitionGrid.Cells[PossitionGrid.Rows - 1][0];
                var leftCell = CreateCellElement(leftWidth, topHeight);
                PossitionCellElement(leftCell,
                    cell.Rect.X - leftWidth,
                    cell.Rect.Bottom);
            }

            if (topHeight > 0 && rightWidth > 0)
            {
                var cell = PossitionGrid.Cells[PossitionGrid.Rows - 1][PossitionGrid.Cols - 1];
                var leftCell = CreateCellElement(rightWidth, topHeight);
                PossitionCellElement(leftCell,
                    cell.Rect.Right,
                    cell.Rect.Bottom);
            }

        }
    }
}
