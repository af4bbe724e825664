/*
 * Filters at-bat events by the batter's hand position on the bat, using a fixed facet for each
 * position other than Unknown. When the parent filter has batters selected, an event passes only
 * if it belongs to one of them and matches the position. The filter is inactive in multi-practice
 * mode. Selection is saved as BatterHands.
 */
using Pelberia.Baseball.Model.MultiGame;
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BatterHandsFilter : DataFilterValueFacetGroup<BatterHandsPosition>
{
    private readonly DataFilter _dataFilter;

    internal BatterHandsFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        base.Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BatterHandsPosition>(IsFiltered));
        // Builds the facets here because the CreateFacets override is empty and
        // BuildDistinctValues ignores items.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        // Only ShortSummary is announced on selection change.
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary =>
        $"\n{Resources.Model.MultiGame.DataFilter.BatterHands}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    public override string ShortSummary =>
        $"{string.Join(", ", Selected.Select(s => EnumToString(s)))}";

    /// <summary>
    /// This is read live from the parent filter on every call, so changes to the batter selection
    /// apply to the next evaluation.
    /// </summary>
    public IEnumerable<EntityId> SelectedBatterIds => _dataFilter.SelectedBatterIds;

    /// <summary>
    /// Unlike the baserunner labels, a value with no case throws instead of returning an empty
    /// string.
    /// </summary>
    private string EnumToString(BatterHandsPosition value, bool isShort = true)
    {
        switch (value)
        {
            case BatterHandsPosition.Normal:
                return Resources.Model.MultiGame.DataFilter.Normal;
            case BatterHandsPosition.ChokedUp:
                return Resources.Model.MultiGame.DataFilter.ChokedUp;
            case BatterHandsPosition.ShowingBunt:
                return Resources.Model.MultiGame.DataFilter.ShowingBunt;
            default:
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }

    /// <summary>
    /// The facets are fixed by the enum, so new data must not rebuild them or reset the selection.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        //Override since this is a predetermined list
    }

    protected override IEnumerable<BatterHandsPosition> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        return EnumHelper
            .GetValues<BatterHandsPosition>()
            .Except(new[] { BatterHandsPosition.Unknown, BatterHandsPosition.Unknown });
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null);

        SelectFrom(source.State.BatterHands);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null);

        selectionState.BatterHands = [.. Selected];
    }

    /// <summary>
    /// Returns true to drop the event. In multi-practice mode every event is dropped for every
    /// position.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BatterHandsPosition value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        if (_dataFilter.Mode == DataFilterMode.MultiPractice)
            return true;

        if (SelectedBatterIds.IsEmpty())
            return atBatEvent.BatterInfo.BatterHandsPosition != value;
        else
        {
            // A null BatterShift compares as null and never matches a selected id. Such events are
            // dropped whenever batters are selected.
            if (SelectedBatterIds.Any(sp => sp.Id == atBatEvent.BatterShift?.Player.Id.Id)
                && atBatEvent.BatterInfo.BatterHandsPosition == value)
            {
                return false;
            }

            return true;
        }
    }
}
