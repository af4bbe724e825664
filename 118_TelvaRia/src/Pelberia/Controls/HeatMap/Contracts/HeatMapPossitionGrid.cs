/*
 * Splits a padded rectangle into a Rows × Cols matrix of cells with whole-number sizes, built once
 * by the constructor through Initialize, and answers spatial queries over those cells. Cells is
 * indexed [row][col], and AllCells holds the same objects flat in row-major order. GetCellForPoint
 * maps a point to a cell, and GetCellsNeighbours lists adjacent cells selected by direction flags.
 * FindClosestCell walks outward ring by ring from a start cell until a caller predicate accepts
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Pelberia.Controls.HeatMap.Contracts;

namespace Pelberia.Controls.HeatMap.Contracts
{
	public class HeatMapPossitionGrid
	{
		public HeatMapPossitionGrid(IHeatMapHost host, Rect rect, int rows, int cols, Thickness padding)
		{
			// Every property must be set before Initialize runs, because it reads all of them to
			// lay out the cells.
			OuterRect = rect;
			Rows = rows;
			Cols = cols;
			Host = host;
			Padding = padding;

			Initialize();
		}

		/// <summary>
		/// Initialize runs only from the constructor, so changing Padding later leaves the existing
		/// cells and InnerRect unchanged.
		/// </summary>
		public Thickness Padding { get; set; }

		public HeatMapPossitionGridCell[] AllCells { get; private set; }

		public HeatMapPossitionGridCell[][] Cells { get; private set; }

		public int Cols { get; private set; }

		public int ColWidth { get; private set; }

		public IHeatMapHost Host { get; private set; }

		public int RowHeight { get; private set; }

		public int Rows { get; private set; }

		public Rect OuterRect { get; private set; }

		public Rect InnerRect { get; private set; }

		public HeatMapPossitionGridCell GetCellForPoint(Point point, bool exact = false)
		{
			// This is a linear search, and if two cells sharing an edge both contain the point,
			// FirstOrDefault returns the earlier one in row-major order.
			var cell = AllCells.FirstOrDefault(c => c.Rect.Contains(point));
			if (cell==null && !exact)
			{
				// When no cell contains the point and exact is false, the index comes from integer
				// division and is then clamped into range. Example: InnerRect.X 10, ColWidth 30
				// and Cols 10 with X 400 give 390/30 = 13, which is clamped to 9. A ColWidth or
				// RowHeight of 0 makes this division throw.
				int row = 0, col = 0;
				col = (int)(point.X - InnerRect.X) / ColWidth;
				row = (int)(point.Y - InnerRect.Y) / RowHeight;
				if (col < 0) col = 0;
				else if (col >= Cols) col = Cols-1;
				if (row < 0) row = 0;
				else  if (row >= Rows) row = Rows - 1;
				cell = Cells[row][col];
			}
			return cell;
		}

		public IEnumerable<HeatMapPossitionGridCell> GetCellsNeighbours(HeatMapPossitionGridCell cell, HeatMapPossitionGridCellDirection direction = HeatMapPossitionGridCellDirection.All, IDictionary<HeatMapPossitionGridCell,int> skipCells = null)
		{
			var result = new List<HeatMapPossitionGridCell>();
			var rows = Cells[cell.Row];
			// Flags map to columns as written: Right takes Col - 1 and Left takes Col + 1, and the
			// diagonal flags below follow the same pattern. The bounds checks drop neighbours that
			// would fall off the grid.
			if (direction.HasFlag(HeatMapPossitionGridCellDirection.Right) && cell.Col > 0)
			{
				result.Add(rows[cell.Col - 1]);
			}
			if (direction.HasFlag(HeatMapPossitionGridCellDirection.Left) && cell.Col < Cols - 1)
			{
				result.Add(rows[cell.Col + 1]);
			}
			HeatMapPossitionGridCell[] rowsAbove = null, rowsBellow = null;
			if (cell.Row > 0)
			{
				rowsAbove = Cells[cell.Row - 1];
				if (direction.HasFlag(HeatMapPossitionGridCellDirection.Top))
				{
					result.Add(rowsAbove[cell.Col]);
				}
			}
			if (cell.Row < Rows - 1)
			{
				rowsBellow = Cells[cell.Row + 1];
				if (direction.HasFlag(HeatMapPossitionGridCellDirection.Bottom))
				{
					result.Add(rowsBellow[cell.Col]);
				}
			}
			if (rowsAbove != null)
			{
				if (cell.Col > 0 && direction.HasFlag(HeatMapPossitionGridCellDirection.TopRight))
				{
					result.Add(rowsAbove[cell.Col - 1]);
				}
				if (cell.Col < Cols - 1 && direction.HasFlag(HeatMapPossitionGridCellDirection.TopLeft))
				{
					result.Add(rowsAbove[cell.Col + 1]);
				}
			}
			if (rowsBellow != null)
			{
				if (cell.Col > 0 && direction.HasFlag(HeatMapPossitionGridCellDirection.BottomRight))
				{
					result.Add(rowsBellow[cell.Col - 1]);
				}
				if (cell.Col < Cols - 1 && direction.HasFlag(HeatMapPossitionGridCellDirection.BottomLeft))
				{
					result.Add(rowsBellow[cell.Col + 1]);
				}
			}

			// Any cell that is a key in skipCells is dropped, and the dictionary values are not
			// read here. Copying the matches to an array first keeps result from changing while
			// the Where query enumerates it.
			if (skipCells != null)
			{
				foreach (var c in result.Where(c => skipCells.ContainsKey(c)).ToArray())
				{
					result.Remove(c);
				}
			}

			return result;
		}

		public HeatMapPossitionGridCell FindClosestCellForPoint<T>(Point point, T state, Func<HeatMapPossitionGridCell, int, T, bool> filterPredicate)
		{

			var cell = GetCellForPoint(point);
			if (cell!=null)
			{
				cell = FindClosestCell(cell, state, filterPredicate);
			}

			return cell;

		}

		public HeatMapPossitionGridCell FindClosestCell<T>(HeatMapPossitionGridCell cell, T state, Func<HeatMapPossitionGridCell, int, T, bool> filterPredicate)
		{

			var level = 0;
			if (filterPredicate(cell, level, state))
			{
				return cell;
			}

			return FindClosestCellInternal( new[] { cell }, level, null, state, filterPredicate);

		}

		/// <summary>
		/// This is a breadth-first search: cells is the current ring, and each call gathers all
		/// unvisited neighbours of that ring as the next ring at level + 1. passedCells records
		/// every visited cell with its level and also serves as the skip list, so no cell is tested
		/// twice. When no unvisited neighbours remain, the whole grid has been seen and null is
		/// returned.
		/// </summary>
		private HeatMapPossitionGridCell FindClosestCellInternal<T>(IEnumerable<HeatMapPossitionGridCell> cells, 
			int level, Dictionary<HeatMapPossitionGridCell, int> passedCells, T state, Func<HeatMapPossitionGridCell, int, T, bool> filterPredicate)
		{
			if (passedCells == null)
			{
				passedCells = new Dictionary<HeatMapPossitionGridCell, int>();
				foreach (var heatMapPossitionGridCell in cells)
				{
					passedCells.Add(heatMapPossitionGridCell, level);
				}
			}
			level++;
			var neighbours = new List<HeatMapPossitionGridCell>();
			
			// Edge neighbours of the whole ring are gathered before any diagonal ones, so within a
			// level the predicate sees them first. For example, from (5,5) level 1 tests four edge
			// cells and then four diagonals. Marking each batch as passed straight away stops two
			// ring cells from adding the same neighbour, which would make Add throw.
			foreach (var cell in cells)
			{
				var items = GetCellsNeighbours(cell, HeatMapPossitionGridCellDirection.StraightLineAll, passedCells);
				if (items.Any())
				{
					neighbours.AddRange(items);
					foreach (var heatMapPossitionGridCell in items)
					{
						passedCells.Add(heatMapPossitionGridCell, level);
					}
				}
			}
			foreach (var cell in cells)
			{
				var items = GetCellsNeighbours(cell, HeatMapPossitionGridCellDirection.DiagonalsAll, passedCells);
				if (items.Any())
				{
					neighbours.AddRange(items);
					foreach (var heatMapPossitionGridCell in items)
					{
						passedCells.Add(heatMapPossitionGridCell, level);
					}
				}
			}

			var z = neighbours.FirstOrDefault(c => filterPredicate(c, level, state));
			if (z==null && neighbours.Any())
			{
			   return FindClosestCellInternal(neighbours, level, passedCells, state, filterPredicate);
			}
			return z;
		}

		private void Initialize()
		{
			var rectWithoutPadding = new Rect(OuterRect.X + Padding.Left, OuterRect.Y + Padding.Top,
				                                  OuterRect.Width - (Padding.Left + Padding.Right), OuterRect.Height - (Padding.Top + Padding.Bottom));

			// Heights and widths are truncated, so InnerRect can be smaller than the padded area.
			// Example: a padded height of 305 with 10 rows gives RowHeight 30 and an InnerRect
			// height of 300. Rows or Cols of 0 makes the division throw.
			RowHeight = ((int) rectWithoutPadding.Height)/Rows;
			ColWidth = ((int) rectWithoutPadding.Width)/Cols;

			InnerRect = new Rect(rectWithoutPadding.X, rectWithoutPadding.Y, Cols*ColWidth, Rows * RowHeight);

			Cells = new HeatMapPossitionGridCell[Rows][];
			// Cell origins use the integer parts of the padding and the outer origin, so they can
			// sit a fraction away from InnerRect.X and InnerRect.Y.
			var innerRectX = ((int) Padding.Left) + (int) OuterRect.X;
			var innerRectY = ((int) Padding.Top) + (int) OuterRect.Y;
			var cells = new List<HeatMapPossitionGridCell>();
			for (var i = 0; i < Rows; i++)
			{
				
				Cells[i] = new HeatMapPossitionGridCell[Cols];
				for (var j = 0; j < Cols; j++)
				{

					var rect = new Rect(j*ColWidth+ innerRectX, i*RowHeight+ innerRectY, ColWidth, RowHeight);
					
					var cell = new HeatMapPossitionGridCell(this)
					           	{
					           		Rect = rect,
					           		IsEnabled = true,
					           		Col = j,
					           		Row = i,
					           		MiddlePoint = new Point(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2)),
					           	};
					cells.Add(cell);
					Cells[i][j] = cell;

				}
			}

			AllCells = cells.ToArray();

		}

		public void UpdateHost(IHeatMapHost host)
		{ 
			Host = host;
		}
	}
}
