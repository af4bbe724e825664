/*
 * Filters multi-game at-bat events by whether the catcher made a throw, restricted to the
 * DataFilter's selected catchers when there are any. The constructor installs IsFiltered as the
 * predicate for each option, creates the facets once, and raises ShortSummary on every selection
 * change. The public CreateFacets override is empty, so reloading data keeps the same facets.
 * DataFilterSelectionState.CatcherThrows stores and restores the selection.
 */
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class CatcherThrowsFilter : DataFilterValueFacetGroup<CatcherThrowsFilterOption>
{
    private readonly DataFilter _dataFilter;

    internal CatcherThrowsFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, CatcherThrowsFilterOption>(IsFiltered));

        // Goes straight to the base implementation, since the override here does nothing. The
        // facets come from BuildDistinctValues, not from events.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);

        // Summary is not raised; it is recomputed from Selected on each read.
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.CatcherThrows}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s, true)));

    public IEnumerable<EntityId> SelectedCatcherIds => _dataFilter.SelectedCatcherIds;

    private string EnumToString(CatcherThrowsFilterOption value, bool isShort = true)
    {
        if (value == CatcherThrowsFilterOption.AllThrows)
        {
            return Resources.Model.MultiGame.DataFilter.AllThrows;
        }

        // Options other than AllThrows throw. BuildDistinctValues leaves None out of the facets.
        throw new ArgumentOutOfRangeException(nameof(value), value, null);
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    /// <summary>
    /// Every enum value except None becomes a facet, regardless of the items.
    /// </summary>
    protected override IEnumerable<CatcherThrowsFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => EnumHelper.GetValues<CatcherThrowsFilterOption>().Except([CatcherThrowsFilterOption.None]);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.CatcherThrows);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        selectionState.CatcherThrows = [.. Selected];
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, CatcherThrowsFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // Bullpen and batting-practice events are removed first whenever the mode filters those
        // session types.
        if(_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Bullpen, PracticeSessionType.BattingPractice))
        {
            return true;
        }

        // Only a Throws value of exactly true counts as a throw; null and false map to None.
        var catchThrows = atBatEvent.CatcherInfo.Throws == true ? CatcherThrowsFilterOption.AllThrows : CatcherThrowsFilterOption.None;

        // A None value never filters an event out.
        if (value == CatcherThrowsFilterOption.None) return false;

        if (SelectedCatcherIds.IsEmpty())
        {
            return catchThrows != value;
        }

        // With catchers selected, an event is removed when its catcher-shift player is not among
        // them, or when there was no throw. For example, with catcher 5 selected, a throw by
        // catcher 5 passes and a throw by catcher 6 is removed.
        return !SelectedCatcherIds.Any(sp => sp.Id == atBatEvent.CatcherShift?.Player.Id.Id) || catchThrows != value;
    }
}
