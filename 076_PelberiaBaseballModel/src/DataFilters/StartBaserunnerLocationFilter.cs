using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Maps an end-location option to the base indexes it stands for; isExpr picks the numbering used
/// in query expressions, which runs one higher for Home and for None or Out.
/// </summary>
internal static class Extensions {
	/// <summary>
	/// Example: Home gives [0] by default and [4] when isExpr is true; None or Out give 0 to 3, or
	/// 1 to 4 for expressions.
	/// </summary>
	internal static int[] GetFilterValues(this EndBaserunnerLocationFilterOption value, bool isExpr = false) {
		return value switch {
			EndBaserunnerLocationFilterOption.Home => 
				new[] { isExpr ? 4 : 0 },
			EndBaserunnerLocationFilterOption.AllSafe or EndBaserunnerLocationFilterOption.AllOuts =>
				isExpr ?
					new[] { 1, 2, 3, 4 } :
					new[] { 0, 1, 2, 3 },
			_ => 
				[(int)value]
		};
	}
}

/// <summary>
/// Represents a filter for the starting base location of runners during their first step.
/// </summary>
public sealed class StartBaserunnerLocationFilter : DataFilterValueFacetGroup<int> {
	/// <summary>
	/// Facets cover first to third base only, so the batter at index 0 is never offered as a start
	/// location.
	/// </summary>
	private const int MinFilterValue = 1;
	private const int MaxFilterValue = 3;
	/// <summary>
	/// With the bounds 1 and 3 this gives three facets.
	/// </summary>
	private const int NumFilterValues = MaxFilterValue - MinFilterValue + 1;

	private readonly DataFilter _dataFilter;

	internal StartBaserunnerLocationFilter(DataFilter dataFilter) {
		ArgumentNullException.ThrowIfNull(dataFilter);

		_dataFilter = dataFilter;

		// The predicate reports whether an event is filtered out, not whether it is kept.
		Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, int>(IsFiltered));

		// ShortSummary is computed from the selection, so it has to be re-raised whenever Selected
		// changes.
		Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
	}

	/// <inheritdoc/>
	public override string Summary => "\n" +
		$"{DataFilterResources.StartBaserunnersLocation}: {ShortSummary}";

	/// <inheritdoc/>
	public override string ShortSummary => IsEmpty ? string.Empty : string.Join(", ",
		_allFacets.Where(f => f.IsSelected).Select(f => ToShortBaseName(f.Name)));

	/// <summary>
	/// Names that do not parse as an integer, and integers outside 0 to 4, give an empty string.
	/// </summary>
	internal static string ToShortBaseName(string baseIndexName) => int.TryParse(baseIndexName, out _)
		? baseIndexName switch {
			"0" => DataFilterResources.HitterAbbr,
			"1" => DataFilterResources.FirstBaseAbbr,
			"2" => DataFilterResources.SecondBaseAbbr,
			"3" => DataFilterResources.ThirdBaseAbbr,
			"4" => DataFilterResources.Home,
			_ => string.Empty
		}
		: string.Empty;

	/// <summary>
	/// Gets all the <see cref="Player"/> <see cref="EntityId">ids</see> associated with the selected runners during their
	/// first step.
	/// </summary>
	public IEnumerable<EntityId> SelectedBaserunnerIds => _dataFilter.SelectedBaserunnerIds;

	/// <inheritdoc/>
	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items,
		bool preserveSelection = false) {
		// The items are ignored; facets are always the fixed base range, whatever the events hold.
		IEnumerable<int> distinctValues = BuildDistinctValues(items);
		base.CreateFacets(distinctValues, preserveSelection);
	}

	/// <inheritdoc/>
	/// <remarks>This is the actual implementation of the function.</remarks>
	protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState) {
		ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));

		// Copies the selection so the saved state does not follow later changes to it.
		selectionState.StartBaserunnerLocations = [.. Selected];
	}
	/// <inheritdoc/>
	protected override void LoadSelection(IDataFilterSelectionSource source) {
		ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));

		// Restores the saved base indexes as the current selection.
		SelectFrom(source.State.StartBaserunnerLocations);
	}
	/// <inheritdoc/>
	protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
		Enumerable.Range(MinFilterValue, NumFilterValues);

	/// <summary>
	/// Determines whether the start baserunner location of the specified <see cref="IMultiGameAtBatEvent"/> ('atBatEvent') is
	/// filtered-out based on the specified value ("baserunner's base index" and the location of runners on base) and the
	/// atBat event's runners on base.
	/// </summary>
	/// <param name="atBatEvent">The <see cref="IMultiGameAtBatEvent"/> of the runner.</param>
	/// <param name="value">The value of the filter.</param>
	/// <returns>A boolean value indicating whether the start baserunner location of the specified
	/// <see cref="IMultiGameAtBatEvent"/> ('atBatEvent') is filtered-out based on the specified value and the atBat
	/// event's runners on base.
	/// </returns>
	/// <exception cref="ArgumentNullException">The <paramref name="atBatEvent"/> should not be 'null'.</exception>
	/// <exception cref="ArgumentException">The <paramref name="value"/> should be:
	///	in the range of [<see cref="MinFilterValue"/>, <see cref="MaxFilterValue"/>].
	/// </exception>
	private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, int value) {
		// The range check below rejects indexes that would fall outside the fixed facet set.
		ArgumentNullException.ThrowIfNull(atBatEvent);

		if (value is < MinFilterValue or > MaxFilterValue) {
			throw new ArgumentException(
				$"{nameof(StartBaserunnerLocationFilter)}.{nameof(IsFiltered)} value {value} is outside allowed [{MinFilterValue}, {MaxFilterValue}] range.");
		}

		// An event is filtered out when its steal-simulation session is filtered by mode, when no
		// runners were on base, when the chosen base was empty, or when runners are chosen and
		// this runner is not one of them.
		return _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
			PracticeSessionType.StealSimulation) ||
			atBatEvent.StartRunnersOnBase.IsEmpty ||
			atBatEvent.StartRunnersOnBase[value] is not { } startRunnerOnBase || (
			!SelectedBaserunnerIds.IsEmpty() &&
			!SelectedBaserunnerIds.Contains(startRunnerOnBase.Player.Id)
		);
	}
}
