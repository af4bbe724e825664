/*
 * Offers the number of outs before a pitch as selectable facets with the fixed values 0, 1 and 2.
 * The facets are built once in the constructor, and the public CreateFacets override does nothing,
 * so rebuilding from event data leaves them unchanged. Events from sessions the mode filters as
 * fielding practice are always excluded; otherwise the base group's value test applies. The
 * selection is stored in DataFilterSelectionState.Outs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class OutsFilter: DataFilterValueFacetGroup<int>
{
    readonly DataFilter _dataFilter;

    internal OutsFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;
            
        // Each event is grouped by its OutsCountBefore value.
        Init(pitch => pitch.OutsCountBefore);
            
        // Calls the base version directly, because this class's own override is empty.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        Selected.Changed.Subscribe( _ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false) {}

    protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        // Yields 0, 1 and 2: three outs end the half-inning, so no pitch starts with three.
        return Enumerable.Range(0, 3);
    }

    public override string Summary => $"\n{DataFilterResources.Outs}: {base.Summary}";

    /// <summary>
    /// Zero outs is shown with the None label; 1 and 2 appear as digits.
    /// </summary>
    public override string ShortSummary => string.Join(", ", Selected.Select(o => o == 0 ? DataFilterResources.None : o.ToString()));

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        if (selectionState == null) throw new ArgumentNullException(nameof(selectionState));
        
        selectionState.Outs = Selected.ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));

        SelectFrom(source.State.Outs);
    }

    public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
    {
        // The practice-session check comes first, and || skips the base value test once it returns
        // true.
        return _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Fielding) || 
               base.IsFiltered(atBatEvent);
    }
}
