/*
 * Filters multi-game at-bat events by the batter's place in the batting order, offering one facet
 * per slot from 1 up to at least nine. An event with no batter shift takes order -1, which matches
 * no facet. In IsFiltered, the practice-session check runs before the base value test.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;


namespace Pelberia.Baseball.Model.DataFilters;


public sealed class BattingOrderFilter : DataFilterValueFacetGroup<int>
{
    private readonly DataFilter _dataFilter;
    private const int RegularLineupCount = 9;

    internal BattingOrderFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;
        Init(pitch => pitch.BatterShift?.BatOrder ?? -1);

        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        this.Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(this.ShortSummary));
        });
    }

    public override string Summary => $"\n{DataFilterResources.LineupOrder}: {base.Summary}";
    public override string ShortSummary => base.ShortSummary?? "";

    protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        // With no items, or only null orders, Max gives null and count falls back to 9. If the
        // highest BatOrder is 12, the facets are 1 through 12. A highest order of 7 still yields
        // facets 1 through 9.
        int count = items?.Max(s => s?.BatterShift?.BatOrder) ?? RegularLineupCount;
        if (count <= RegularLineupCount)
            count = RegularLineupCount;

        return Enumerable.Range(1, count);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        if (selectionState is null)
            throw new ArgumentNullException(nameof(selectionState));
        selectionState.BattingOrders = Selected.ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        if (source is null)
            throw new ArgumentNullException(nameof(source));
        SelectFrom(source.State.BattingOrders);
    }

    public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
    {
        // Short-circuits: an event excluded because of the mode and session type never reaches the
        // base batting-order test.
        return DataFilterExtensions.IsPracticeSessionFiltered(_dataFilter.Mode, atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                   new[] { PracticeSessionType.BattingPractice, PracticeSessionType.LiveAtBats })
               || base.IsFiltered(atBatEvent);
    }
}
