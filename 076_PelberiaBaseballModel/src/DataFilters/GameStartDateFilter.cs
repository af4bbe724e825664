/*
 * Builds no facets until events arrive: BuildDistinctValues yields a single facet, the earliest
 * game date. Loading a saved state, or a rebuild that keeps the selection, adds a facet for the
 * first saved date and selects it. Events from games before the selected date are dropped,
 * comparing dates only.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using System.Reactive.Linq;
using ModelContract = System.ModelContract;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Keeps events on or after one selected date; only the first selection is used. The start-date
/// side of <see cref="GameEndDateFilter"/>.
/// </summary>
public sealed class GameStartDateFilter : DataFilterValueFacetGroup<DateTime>
{
    /// <summary>
    /// No facets are created here, unlike the other value filters; they come with the data or from
    /// a loaded state.
    /// </summary>
    internal GameStartDateFilter()
    {
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, DateTime>(IsFiltered));

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary => $"\n{DataFilterResources.GameStartDate}: {SelectedDateAsString}";

    public override string ShortSummary => SelectedDateAsString;

    /// <summary>
    /// Only the first selected date is shown, which matches the one date Select adds.
    /// </summary>
    private string SelectedDateAsString => Selected.Any() ? Selected.First().Date.ToShortDateString() : string.Empty;

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null);

        selectionState!.GameStartDate = [.. Selected];
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null);

        // A missing or empty saved list leaves the current selection as it is.
        if (source?.State?.GameStartDate == null || source.State.GameStartDate.Length == 0) return;

        Select(source.State.GameStartDate);
    }

    private void Select(DateTime[] startDateValues)
    {
        // Only the first value is used, and its facet is added, because the data may offer no
        // facet for that date.
        var d = AddFacet(startDateValues[0]);
        d.IsSelected = true;
    }

    /// <summary>
    /// Null or empty input gives no facets. Games on two different days give one facet, at the
    /// earlier day.
    /// </summary>
    protected override IEnumerable<DateTime> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        // A single facet holding the earliest game date in the data.
        if (items is not null && items.Any())
            return [items.Select(p => p.AtBat.InningHalf.Inning.Game.Date).Min()];

        return [];
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        // The old selection is read first because the rebuild offers only the earliest date. A
        // chosen later date would be lost without re-adding it after the base call.
        var old = Selected?.ToArray() ?? [];

        base.CreateFacets(items, preserveSelection);

        if (preserveSelection && old.Any())
        {
            Select(old);
        }
    }

    /// <summary>
    /// The selected value is the facet's date, not one computed from the event.
    /// </summary>
    private static bool IsFiltered(IMultiGameAtBatEvent atBatEvent, DateTime value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // Events from games before the selected date are filtered out; the same date is kept.
        return atBatEvent.AtBat.InningHalf.Inning.Game.Date.Date < value.Date;
    }
}
