/*
 * Sorts and numbers the game rows of a report grid. OrderRowsBySortingField compares the requested
 * field name with names built by ReportsCollectionViewHelper.GetReportsOrderFieldFullName and
 * orders GameTagReportLineViewModel rows by the matching statistic. Names it does not recognise go
 * to the base class. Before sort order numbers are set, rows are numbered by game date unless
 * every row already has a number, and each parent's number is copied to its children.
 * SetDisplayNumbers only copies a top-level row's number onto children that still show zero.
 */
using Pelberia;
using System.Linq.Expressions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class GamesReportRowsSortingStrategy : ReportRowsSortingStrategyBase
{
	protected override IEnumerable<IReportRow> OrderRowsBySortingField(IEnumerable<IReportRow> rows, string fieldName, ReportsViewOption viewOption)
	{
		// OfType filters out rows of any other type, so every branch that matches returns only
		// GameTagReportLineViewModel rows. Only the final fallback receives the original,
		// unfiltered rows.
		var typedRows = rows.OfType<GameTagReportLineViewModel>();

		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("CompetitionName"))
		{
			// Rows with the same competition are ordered by display number, so games inside one
			// competition keep their numbered sequence.
			return typedRows.OrderBy(r => r.CompetitionName)
				.ThenBy(r => r.Order.DisplayNumber);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperPossessions"))
		{
			// The null-conditional chain yields null when ShotTypeStats or the shot type is
			// missing. With the default comparer, OrderBy places such rows before every row that
			// has a value.
			return typedRows.OrderBy(r => r.ShotTypeStats?.Jumper?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Jumper?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Jumper?.AdjustedFGPercentage);
		}
		
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FloaterPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Floater?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FloaterPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Floater?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FloaterAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Floater?.AdjustedFGPercentage);
		}
		
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("DunkPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Dunk?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("DunkPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Dunk?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("DunkAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Dunk?.AdjustedFGPercentage);
		}
		
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("LayupPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Layup?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("LayupPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Layup?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("LayupAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Layup?.AdjustedFGPercentage);
		}

		
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("TipPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Tip?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("TipPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Tip?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("TipAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Tip?.AdjustedFGPercentage);
		}

		
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("HookPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Hook?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("HookPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Hook?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("HookAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotTypeStats?.Hook?.AdjustedFGPercentage);
		}

		
		// The Jumper Short, Medium and Long fields read ShotDistanceStats rather than
		// ShotTypeStats, each using the distance bucket named in the field.
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperShortPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.ShortDistance?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperShortPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.ShortDistance?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperShortAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.ShortDistance?.AdjustedFGPercentage);
		}
		
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperMediumPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.MediumDistance?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperMediumPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.MediumDistance?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperMediumAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.MediumDistance?.AdjustedFGPercentage);
		}
		
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperLongPossessions"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.LongDistance?.Possessions);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperLongPossessionPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.LongDistance?.PossessionPercentage);
		}
		if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("JumperLongAdjustedFGPercentage"))
		{
			return typedRows.OrderBy(r => r.ShotDistanceStats?.LongDistance?.AdjustedFGPercentage);
		}

		// Any field name not matched above, including an empty one, is handled by the base
		// strategy with the unfiltered rows.
		return base.OrderRowsBySortingField(rows, fieldName, viewOption);
	}
	
	protected override void OnBeforeSetSortOrderNumbers(IEnumerable<IReportRow> reportRows)
	{
		base.OnBeforeSetSortOrderNumbers(reportRows);

		// All returns true for an empty sequence, so empty input also returns here. If even one
		// row has DisplayNumber 0, every row with a game is renumbered, not only the unnumbered
		// ones.
		if (reportRows.All(r => r is EmptyReportLineViewModel) || reportRows.All(r => r.Order.DisplayNumber != 0))
		{
			// Display numbers should be already assigned
			// or report contains "Empty row", which does not have display number at all
			return;
		}
		
		// Precondition for the cast in SetDisplayNumbersInternal: every row's Expression must be a
		// GameTagPlaceholder, or an InvalidOperationException is thrown before any number changes.
		if (!reportRows.All(r => r.Expression is GameTagPlaceholder))
		{
			throw new InvalidOperationException($"All rows must have expression type of: {typeof(GameTagPlaceholder).Name}");
		}

		SetDisplayNumbersInternal(reportRows);
	}

	/// <summary>
	/// Top-level numbers are not assigned here; they come from OnBeforeSetSortOrderNumbers. This
	/// method only pushes existing parent numbers down to children.
	/// </summary>
	public override void SetDisplayNumbers(IEnumerable<IReportRow> reportRows)
	{
		SetDisplayNumbersForLazyLoadedChildData(reportRows);
	}

	private void SetDisplayNumbersInternal(IEnumerable<IReportRow> reportRows)
	{
		// Rows whose placeholder has a null Game are skipped and keep their current number.
		// OrderBy is stable, so games on the same date keep their input order.
		var rowsWithGames = reportRows
			.Select(row => (Row: row, Game: ((GameTagPlaceholder)row.Expression).Game))
			.Where(v => v.Game != null)
			.OrderBy(v => v.Game.Date);

		// Numbering is one-based in date order. For example, games dated in March, January and
		// February receive 3, 1 and 2.
		foreach (var (row, rowDisplayNumber) in rowsWithGames.Select((v, i) => (v.Row, i + 1)))
		{
			row.Order.DisplayNumber = rowDisplayNumber;

			// Each child gets its parent's number, so children sort and display together with
			// their game row.
			if (row.Children != null)
			{
				row.Children.DoNow(c =>
				{
					c.Order.DisplayNumber = rowDisplayNumber;
				});
			}
		}
	}

	private void SetDisplayNumbersForLazyLoadedChildData(IEnumerable<IReportRow> reportRows)
	{
		// Only rows without a parent whose first child is still 0 are picked. The first child
		// stands for the whole batch, so children loaded later than the parent was numbered
		// inherit the parent's number.
		foreach (var row in reportRows.Where(r => r.ParentRow == null && r.Children.Any() && r.Children.First().Order.DisplayNumber == 0))
		{
			row.Children.DoNow(c =>
			{
				c.Order.DisplayNumber = row.Order.DisplayNumber;
			});
		}
	}
}
