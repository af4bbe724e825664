/*
 * Lays out a heat-map grid of rows, columns and cells over a pixel rectangle, and maps points
 * between a unit coordinate system and pixels. Assigning InputSettings drives everything:
 * InitOutSettings turns the unit and pixel bounds into per-row and per-column pixel sizes held in
 * OutputSettings. The rows, columns and cells are then rebuilt, or only resized when just the
 * pixel bounds changed. Point lookups, line walks, closest-match searches and neighbour
 * enumeration all read OutputSettings and the Rows and Columns lists, so they rely on settings
 * having been assigned first. Subclasses supply the concrete cell type through CreateCell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using ReactiveUI;

namespace Pelberia.Core.HeatMap;

/// <summary>
/// Straight directions take bits 1 to 8 and diagonals 16 to 128, so StraightLineAll is 1|2|4|8 =
/// 15, DiagonalsAll is 16|32|64|128 = 240, and All is their union, 255.
/// </summary>
[Flags]
public enum HMGridCellDirection {
    All           = 255,
    Left          = 1,
    Right         = 2,
    Top           = 4,
    Bottom        = 8,
    TopLeft       = 16,
    TopRight      = 32,
    BottomLeft    = 64,
    BottomRight   = 128,
    StraightLineAll = 15,
    DiagonalsAll  = 240,
}

/// <summary>
/// Row index 0 is the top row and column index 0 the left one, matching pixel Y growing downwards.
/// </summary>
public abstract class HMGrid<TCell> : ReactiveObject, IHMGrid<TCell> where TCell : HMCell
{

    /// <summary>
    /// Stays null until InitOutSettings first runs, which happens only when an assigned
    /// InputSettings differs from the current one in at least one property.
    /// </summary>
    private HMGridOutSettings _outputSettings;
    private readonly ReactiveList<TCell> _cells = new ();
    private readonly ReactiveList<HMGridColumn> _columns = new ();
    /// <summary>
    /// Starts with zero rows and columns, so the grid is empty until real settings are assigned.
    /// </summary>
    private HMGridInputSettings _inputSettings = new(0, 0, default, default, default, false);
    private readonly ReactiveList<HMGridRow> _rows = new ();
    /// <summary>
    /// Edge tests for the four straight directions only; the diagonal checks in GetCellNeighbours
    /// combine two of them.
    /// </summary>
    private readonly Dictionary<HMGridCellDirection, Func<IHMGrid, HMCell, bool>> _cellHasNeighbour = new ()
    {
        { HMGridCellDirection.Left       , (g, c) => c.Column.Index > 0                 },
        { HMGridCellDirection.Right      , (g, c) => c.Column.Index < g.Columns.Count-1 },
        { HMGridCellDirection.Top        , (g, c) => c.Row.Index > 0                    },
        { HMGridCellDirection.Bottom     , (g, c) => c.Row.Index < g.Rows.Count-1       },
    };

    public IReadOnlyReactiveList<TCell> Cells => _cells;
    public IReadOnlyReactiveList<HMGridColumn> Columns => _columns;
    public HMGridInputSettings InputSettings
    {
        get => _inputSettings;
        // PropertyChanging is raised before the rebuild and PropertyChanged after it, so
        // PropertyChanged observers already see the new OutputSettings, rows, columns and cells.
        set
        {
            if (_inputSettings != value)
            {
                this.RaisePropertyChanging(nameof(InputSettings));
                var oldValue = _inputSettings;
                _inputSettings = value;
                OnInputSettingsChanged(oldValue);
                this.RaisePropertyChanged(nameof(InputSettings));
            }
        }
    }

    public HMGridOutSettings OutputSettings
    {
        get => _outputSettings;
        private set
        {
            this.RaiseAndSetIfChanged(ref _outputSettings, value);
        }
    }
    public IReadOnlyReactiveList<HMGridRow> Rows => _rows;

    /// <summary>
    /// Exposes the typed cell list through the untyped interface.
    /// </summary>
    IReadOnlyReactiveList<HMCell> IHMGrid.Cells => Cells;

    protected abstract TCell CreateCell(Rect cellBounds, HMGridRow row, HMGridColumn col);

    /// <summary>
    /// Finds an existing cell by its row and column objects with a linear search. A match only gets
    /// new bounds and keeps its identity; otherwise CreateCell builds a new cell, which is
    /// appended.
    /// </summary>
    public virtual void CreateOrUpdateCell(Rect cellBounds, HMGridRow row, HMGridColumn col)
    {
        var cell = Cells.FirstOrDefault(c => c.Row == row && c.Column == col);
        if (cell != null)
        {
            cell.Bounds = cellBounds;
            return;
        }
        _cells.Add(CreateCell(cellBounds, row, col));
    }

    /// <summary>
    /// Reuses the definition at index, or creates one and appends it. Appending lands it at index
    /// only because callers ask for indices in ascending order from 0, as the nested loops below
    /// do.
    /// </summary>
    private T GetOrCreateGridDef<T>(ReactiveList<T> list, int index, Func<int, T> create) where T : HMGridDefinitionBase
    {
        T def;
        if (list.Count > index)
        {
            def = list[index];
        }
        else
        {
            def = create(index);
            list.Add(def);
        }
        return def;
    }

    private void InitializeWithNewSettings(HMGridInputSettings oldValue)
    {
        // If no property changed, OutputSettings and every cell are left as they were.
        var changedProperties = InputSettings.ChangedPropertiesFrom(oldValue).ToArray();
        if (changedProperties.Length == 0) return;

        // Must run before the loops, which read the new pixel sizes and offsets from
        // OutputSettings.
        InitOutSettings();

        // fast update of grid - update cells will not recreate them without need
        var fastUpdate = changedProperties.Length == 1 && changedProperties[0] == nameof(InputSettings.BoundsInPixels);
        // Cell rectangles are placed relative to the inner rectangle's top-left corner.
        var innerRectTopLeft = OutputSettings.InnerRect.TopLeft;

        // Per-item change notifications of the three lists are held back while they are cleared
        // and refilled.
        using (_rows.SuppressChangeNotifications())
        using (_columns.SuppressChangeNotifications())
        using (_cells.SuppressChangeNotifications())
        {
            // When only BoundsInPixels changed, the row and column counts are unchanged, so
            // existing rows, columns and cells are kept and only their bounds are rewritten; any
            // other change starts from empty lists.
            if (!fastUpdate)
            {
                _cells.Clear();
                _rows.Clear();
                _columns.Clear();
            }
            for (int rowNum = 0; rowNum < InputSettings.RowCount; rowNum++)
            {
                for (int colNum = 0; colNum < InputSettings.ColCount; colNum++)
                {
                    // Example: with left cell padding 2, column widths 100 and 100, and the inner
                    // rect at X 10, column 1 starts at 10 + 2 + 100 = 112 and is 100 wide.
                    var rect = new Rect(
                        OutputSettings.GetColumnWidthOffset(colNum) + innerRectTopLeft.X,
                        OutputSettings.GetRowHeightOffset(rowNum) + innerRectTopLeft.Y,
                        OutputSettings.ColWidth[colNum],
                        OutputSettings.RowHeight[rowNum]
                        );
                    // Rows and columns are created lazily, on first use inside the cell loop.
                    var row = GetOrCreateGridDef(_rows, rowNum, n => new HMGridRow(this, n));
                    var col = GetOrCreateGridDef(_columns, colNum, n => new HMGridColumn(this, n));
                    CreateOrUpdateCell(rect, row, col);
                }
            }
        }
    }

    /// <summary>
    /// Computes pixel sizes from the input settings and publishes them as a new OutputSettings.
    /// </summary>
    private void InitOutSettings()
    {
        var boundsInPixels = InputSettings.BoundsInPixels;
        var boundsInUnits = InputSettings.BoundsInUnits;
        var padding = InputSettings.Padding;
        var cellsPaddingUnits = InputSettings.CellsPaddingUnits;

        var innerBoundsInPixels = boundsInPixels.Deflate(padding);

        // Default pixel sizes are floored per cell; for example, 305 px over 3 rows gives 101
        // each, leaving 2 px unused.
        var defrowHeight = Math.Floor(innerBoundsInPixels.Height / InputSettings.RowCount);
        var defcolWidth = Math.Floor(innerBoundsInPixels.Width / InputSettings.ColCount);

        // Default unit sizes divide the unit bounds evenly and are not rounded.
        var defrowHeightUnits = boundsInUnits.Height / InputSettings.RowCount;
        var defcolWidthUnits = boundsInUnits.Width / InputSettings.ColCount;

        var rowHeightUnits = InputSettings.RowHeightUnits;
        var colWidthUnits = InputSettings.ColWidthUnits;

        // Pixels per unit on each axis; for example, 200 px across 10 units gives hScale 20.
        var vScale = innerBoundsInPixels.Height / boundsInUnits.Height;
        var hScale = innerBoundsInPixels.Width / boundsInUnits.Width;

        double[] rowHeight, colWidth;

        // Horizontal padding scales with hScale and vertical padding with vScale.
        var cellsPaddingInPixels = new Thickness(
                cellsPaddingUnits.Left * hScale,
                cellsPaddingUnits.Top * vScale,
                cellsPaddingUnits.Right * hScale,
                cellsPaddingUnits.Bottom * vScale
            );

        // Without explicit unit sizes, even unit sizes pair with the floored pixel sizes. With
        // them, each pixel size is the unit size times the scale and is not floored.
        if (rowHeightUnits == null)
        {
            rowHeightUnits = Enumerable.Range(0, InputSettings.RowCount).Select(v => defrowHeightUnits).ToArray();
            rowHeight = Enumerable.Range(0, InputSettings.RowCount).Select(v => defrowHeight).ToArray();
        }
        else
        {
            rowHeight = rowHeightUnits.Select(v => v * vScale).ToArray();
        }

        if (colWidthUnits == null)
        {
            colWidthUnits = Enumerable.Range(0, InputSettings.ColCount).Select(v => defcolWidthUnits).ToArray();
            colWidth = Enumerable.Range(0, InputSettings.ColCount).Select(v => defcolWidth).ToArray();
        }
        else
        {
            colWidth = colWidthUnits.Select(v => v * hScale).ToArray();
        }

        // The inner rectangle wraps exactly the cells plus their padding, so it can be smaller
        // than the padded bounds when pixel sizes were floored.
        var innerRect = new Rect(innerBoundsInPixels.X, innerBoundsInPixels.Y,
            colWidth.Sum() + cellsPaddingInPixels.Left + cellsPaddingInPixels.Right,
            rowHeight.Sum() + cellsPaddingInPixels.Top + cellsPaddingInPixels.Bottom);

        OutputSettings = new HMGridOutSettings(boundsInPixels,
            innerRect,
            cellsPaddingInPixels,
            rowHeight,
            colWidth,
            rowHeightUnits,
            colWidthUnits);
    }

    private void OnInputSettingsChanged(HMGridInputSettings oldValue)
    {
        this.InitializeWithNewSettings(oldValue);
    }

    /// <summary>
    /// Maps through the inner rectangle, so points in the outer padding or in the floored leftover
    /// map outside the unit bounds.
    /// </summary>
    public virtual Point FromPixelsToUnits(Point point)
    {
        return ConvertRelativePointFromRectToOther(point, OutputSettings.InnerRect, InputSettings.BoundsInUnits, false);
    }

    /// <summary>
    /// Inverse of FromPixelsToUnits over the same two rectangles.
    /// </summary>
    public virtual Point FromUnitsToPixels(Point point)
    {
        return ConvertRelativePointFromRectToOther(point, InputSettings.BoundsInUnits, OutputSettings.InnerRect, true);
    }

    /// <summary>
    /// Linear mapping of a point's relative position inside from onto to, rounded to five decimals.
    /// </summary>
    protected Point ConvertRelativePointFromRectToOther(Point point, Rect from, Rect to, bool forwardConversion)
    {
        var x = Round((point.X - from.X) / from.Width * to.Width + to.X);
        double y;
        if (InputSettings.UnitsInVisualCoordinates)
        {
            y = Round((point.Y - from.Y) / from.Height * to.Height + to.Y);
        }
        else
        {
            // Example: from (0,0,10,10) to (0,0,200,200), Y 2 gives (10 - 2) / 10 * 200 = 160.
            // Going back, 160 gives (200 - 160) / 200 * 10 = 2, so the flip undoes itself.
            y = Round(((from.Height - point.Y + from.Y) / from.Height * to.Height) + to.Y); // points in game settings are from left-bottom corner and y-scale is directed from bottom to top
        }
        return new Point(x, y);
    }

    private static double Round(double v) => Math.Round(v, 5);

    /// <summary>
    /// Returns the cell itself if it matches; otherwise the first match found by widening rings of
    /// neighbours, or null when no cell matches.
    /// </summary>
    public TCell FindClosestCell(TCell cell, Func<TCell, bool> predicate)
    {
        return predicate(cell) ? cell : (TCell)FindClosestCellInternal(new[] { cell }, predicate);
    }

    /// <summary>
    /// Breadth-first search: cells is the current ring, and passedCells holds every cell seen so
    /// far, seeded with the first ring's cells.
    /// </summary>
    private HMCell FindClosestCellInternal(IEnumerable<HMCell> cells, Func<TCell, bool> predicate, HashSet<HMCell> passedCells = null)
    {
        passedCells ??= new HashSet<HMCell>(cells);
        var cellPasssed = new Func<HMCell, bool>(c => passedCells.Contains(c));
        var nbrs = new List<HMCell>();
        foreach (var nbr in cells)
        {
            // GetCellNeighbours yields lazily and checks omitCell at each yield. So a cell added
            // to passedCells here is skipped when it comes up again as another cell's neighbour in
            // the same ring.
            foreach (var nbrn in GetCellNeighbours(nbr, HMGridCellDirection.All, cellPasssed))
            {
                nbrs.Add(nbrn);
                passedCells.Add(nbrn);
            }
        }
        // Within a ring, the first match in neighbour order wins. Rings grow in all eight
        // directions, so each ring is a square one cell wider on every side.
        var resCell = (TCell)nbrs.FirstOrDefault(c => predicate((TCell)c));
        // Recursion stops when a match is found or a ring adds no new cells, which happens once
        // the whole grid has been visited.
        return resCell == null && nbrs.Any()
            ? FindClosestCellInternal(nbrs, predicate, passedCells)
            : resCell;
    }

    /// <summary>
    /// Locates a cell from a point in units, using the unit sizes from OutputSettings. Y is taken
    /// as is, with no flip, and the unit cell padding is not subtracted.
    /// </summary>
    public TCell GetCellForPointInUnits(Point point, bool onlyInBounds = false)
    {
        TCell cell = default;
        var resOk = true;

        var row = 0;
        var col = 0;

        // Offsets from the unit origin; FindInArray returns -1 below the origin and the number of
        // sizes past the far end.
        var x = point.X - InputSettings.BoundsInUnits.X;
        var y = point.Y - InputSettings.BoundsInUnits.Y;

        col = FindInArray(OutputSettings.ColWidthUnits, x);
        row = FindInArray(OutputSettings.RowHeightUnits, y);

        // Points outside the grid are clamped to the nearest edge cell, and resOk records that
        // clamping happened.
        if (col < 0)
        {
            col = 0;
            resOk = false;
        }
        else if (col >= Columns.Count)
        {
            col = Columns.Count - 1;
            resOk = false;
        }

        if (row < 0)
        {
            row = 0;
            resOk = false;
        }
        else if (row >= Rows.Count)
        {
            row = Rows.Count - 1;
            resOk = false;
        }

        cell = (TCell)Rows[row].Cells[col];
        // With onlyInBounds, a clamped point yields null instead of the edge cell.
        if (onlyInBounds && !resOk)
            cell = default;

        return cell;
    }

    /// <summary>
    /// Returns the index of the first size whose running total reaches value. For example, sizes
    /// 10, 10, 10 with value 15 give 15 - 10 = 5, then 5 - 10 = -5, so the result is 1. A value
    /// exactly on a boundary, such as 10, belongs to the lower index 0. A negative value gives -1,
    /// and a value past the total gives values.Length.
    /// </summary>
    private static int FindInArray(double[] values, double value)
    {
        if (value < 0) return -1;

        var v = value;

        for (var i = 0; i < values.Length; i++)
        {
            v -= values[i];
            if (v <= 0) return i;
        }

        return values.Length;
    }

    /// <summary>
    /// Walks from point1 towards point2 in whole-cell steps, Bresenham-style, collecting the pixel
    /// cell at each step. It works only when every column width and row height equals the first
    /// column's width; otherwise the list is empty.
    /// </summary>
    public List<TCell> GetCellsForPoints(Point point1, Point point2, bool onlyInBounds = false)
    {
        var points = new List<TCell>();
        var cellSide = OutputSettings.ColWidth[0];

        if (!OutputSettings.ColWidth.All(w => w == cellSide) || !OutputSettings.RowHeight.All(H => H == cellSide))
            return points;

        // if the distance of the points is less than the cell size the output would be just point1
        var xD = point2.X - point1.X;
        var yD = point2.Y - point1.Y;

        var xAdvance = xD > 0 ? 1 : -1;
        var yAdvance = yD > 0 ? 1 : -1;

        // The slope picks the major axis. Below 1, X advances every step and Y advances only when
        // the accumulated pivot passes half a cell; otherwise the roles swap.
        var slope = Math.Abs(yD / xD);

        // The minor-axis advance per major step is the smaller of the slope and its inverse, times
        // the cell side.
        var step = (slope < 1 ? slope : 1 / slope) * cellSide;
        var pivot = 0.0;

        var yCurrentPos = point1.Y;
        var xCurrentPos = point1.X;

        // Example: cell side 10, from (0,0) to (50,20), gives slope 0.4 and step 4. The first pass
        // adds (0,0) and moves X to 10. The second adds (10,0) and moves X to 20; pivot 8 passes
        // 5, so Y goes to 10. Y is now only 10 from the end, so the walk stops with two cells.
        // Points within one cell of point2 on either axis are not visited.
        while (Math.Abs(xCurrentPos - point2.X) > cellSide && Math.Abs(yCurrentPos - point2.Y) > cellSide)
        {
            // With onlyInBounds, entries for points outside the grid are null.
            points.Add(GetCellForPoint(new Point(xCurrentPos, yCurrentPos), onlyInBounds));
            pivot += step;
            if (slope < 1)
            {
                xCurrentPos += xAdvance * cellSide;
                if (pivot > cellSide / 2)
                {
                    yCurrentPos += yAdvance * cellSide;
                    pivot -= cellSide;
                }
            }
            else
            {
                yCurrentPos += yAdvance * cellSide;
                if (pivot > cellSide / 2)
                {
                    xCurrentPos += xAdvance * cellSide;
                    pivot -= cellSide;
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Pixel counterpart of GetCellForPointInUnits. The point is made relative to the inner
    /// rectangle and the leading cell padding, then matched against the pixel sizes with the same
    /// clamping rules.
    /// </summary>
    public TCell GetCellForPoint(Point point, bool onlyInBounds = false)
    {
        TCell cell = default;
        var resOk = true;

        var row = 0;
        var col = 0;

        var x = point.X - OutputSettings.InnerRect.X - OutputSettings.CellsPadding.Left;
        var y = point.Y - OutputSettings.InnerRect.Y - OutputSettings.CellsPadding.Top;

        col = FindInArray(OutputSettings.ColWidth, x);
        row = FindInArray(OutputSettings.RowHeight, y);

        if (col < 0)
        {
            col = 0;
            resOk = false;
        }
        else if (col >= Columns.Count)
        {
            col = Columns.Count - 1;
            resOk = false;
        }

        if (row < 0)
        {
            row = 0;
            resOk = false;
        }
        else if (row >= Rows.Count)
        {
            row = Rows.Count - 1;
            resOk = false;
        }

        cell = (TCell)Rows[row].Cells[col];
        if (onlyInBounds && !resOk)
            cell = default;

        return cell;
    }

    /// <summary>
    /// Yields existing neighbours in the requested directions: right, left, top and bottom first,
    /// then top-right, bottom-right, bottom-left and top-left, skipping cells that omitCell
    /// accepts.
    /// </summary>
    public IEnumerable<HMCell> GetCellNeighbours(HMCell cell, HMGridCellDirection direction = HMGridCellDirection.All, Func<HMCell, bool> omitCell = null)
    {
        // With no filter, every neighbour is yielded.
        omitCell ??= c => false;
        if (direction.HasFlag(HMGridCellDirection.Right) && _cellHasNeighbour[HMGridCellDirection.Right](this, cell))
        {
            var resCell = cell.Row.Cells[cell.Column.Index + 1];
            if (!omitCell(resCell))
                yield return resCell;
        }
        if (direction.HasFlag(HMGridCellDirection.Left) && _cellHasNeighbour[HMGridCellDirection.Left](this, cell))
        {
            var resCell = cell.Row.Cells[cell.Column.Index - 1];
            if (!omitCell(resCell))
                yield return resCell;
        }
        if (direction.HasFlag(HMGridCellDirection.Top) && _cellHasNeighbour[HMGridCellDirection.Top](this, cell))
        {
            var resCell = Rows[cell.Row.Index - 1].Cells[cell.Column.Index];
            if (!omitCell(resCell))
                yield return resCell;
        }
        if (direction.HasFlag(HMGridCellDirection.Bottom) && _cellHasNeighbour[HMGridCellDirection.Bottom](this, cell))
        {
            var resCell = Rows[cell.Row.Index + 1].Cells[cell.Column.Index];
            if (!omitCell(resCell))
                yield return resCell;
        }

        // A diagonal neighbour exists only when both of its straight neighbours exist; for
        // example, a top-row cell has no top-right neighbour.
        if (direction.HasFlag(HMGridCellDirection.TopRight) && _cellHasNeighbour[HMGridCellDirection.Top](this, cell) && _cellHasNeighbour[HMGridCellDirection.Right](this, cell))
        {
            var resCell = Rows[cell.Row.Index - 1].Cells[cell.Column.Index + 1];
            if (!omitCell(resCell))
                yield return resCell;
        }
        if (direction.HasFlag(HMGridCellDirection.BottomRight) && _cellHasNeighbour[HMGridCellDirection.Bottom](this, cell) && _cellHasNeighbour[HMGridCellDirection.Right](this, cell))
        {
            var resCell = Rows[cell.Row.Index + 1].Cells[cell.Column.Index + 1];
            if (!omitCell(resCell))
                yield return resCell;
        }
        if (direction.HasFlag(HMGridCellDirection.BottomLeft) && _cellHasNeighbour[HMGridCellDirection.Bottom](this, cell) && _cellHasNeighbour[HMGridCellDirection.Left](this, cell))
        {
            var resCell = Rows[cell.Row.Index + 1].Cells[cell.Column.Index - 1];
            if (!omitCell(resCell))
                yield return resCell;
        }
        if (direction.HasFlag(HMGridCellDirection.TopLeft) && _cellHasNeighbour[HMGridCellDirection.Top](this, cell) && _cellHasNeighbour[HMGridCellDirection.Left](this, cell))
        {
            var resCell = Rows[cell.Row.Index - 1].Cells[cell.Column.Index - 1];
            if (!omitCell(resCell))
                yield return resCell;
        }
    }

}
