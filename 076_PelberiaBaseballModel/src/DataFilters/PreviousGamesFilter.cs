/*
 * Limits events to those from the first N game ids taken from the games filter's facets, where N
 * is the custom facet's selected value and its maximum tracks how many ids are available.
 * CreateFacets sizes the facet from the distinct games in the data, then UpdateState rebuilds the
 * id list from the games filter. The count pair and the id list are both saved to, and restored
 * from, the selection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PreviousGamesFilter : PreviousCountFilterBase
{
    internal PreviousGamesFilter(DataFilter dataFilter) : base(dataFilter)
    {
    }

    public override string Summary => $"\n{(DataFilter.Mode == DataFilterMode.MultiPractice ? DataFilterResources.Practices : DataFilterResources.Games)}: {CustomFacet.SelectedValue}";

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        if (items == null || !items.Any()) return;
        // Counts distinct games, so six events spread over two games give MaxCount 2.
        MaxCount = items
            .Select(item => item?.AtBat.InningHalf.Inning.Game.Id.Id)
            .Distinct()
            .Count();

        // Only an untouched filter is reset to the full range, so an existing choice survives a
        // refresh.
        if (IsEmpty)
        {
            CustomFacet.BeginEdit();
            CustomFacet.MaxValue = MaxCount;
            CustomFacet.SelectedValue = MaxCount;
            CustomFacet.EndEdit();
        }

        UpdateState(items);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        if (selectionState == null) throw new ArgumentNullException(nameof(selectionState));
        // Stored as [maximum, selected], the order LoadSelection reads back; an untouched filter
        // stores null.
        selectionState.PreviousGames = IsEmpty ? null : [CustomFacet.MaxValue, CustomFacet.SelectedValue];
        // When a count is chosen, only that many leading ids are saved, matching what IsFiltered
        // checks.
        selectionState.PreviousGameIds = CustomFacet.IsSelected
            ? FilteredIds?.Take(CustomFacet.SelectedValue).ToArray()
            : FilteredIds?.ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));
        if (source.State.PreviousGames != null)
        {
            CustomFacet.BeginEdit();
            CustomFacet.MaxValue = source.State.PreviousGames[0];
            CustomFacet.SelectedValue = source.State.PreviousGames[1];
            CustomFacet.EndEdit();
        }
        if (source.State.PreviousGameIds != null)
            FilteredIds = source.State.PreviousGameIds.ToList();
    }

    public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items)
        => UpdateState(items, true);

    protected override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items, bool retry)
    {
        // Uses the games the games filter has selected, or its visible games when nothing is
        // selected there.
        var facets = !DataFilter.GamesFilter.IsEmpty 
            ? DataFilter.GamesFilter.AllFacets.Where(f => f.IsSelected)
            : DataFilter.GamesFilter.VisibleFacets;

        // If nothing is visible, the games filter is refreshed once and this runs again; passing
        // false stops a second recursion.
        if (DataFilter.GamesFilter.IsEmpty && !facets.Any() && retry)
        {
            DataFilter.GamesFilter.UpdateState(items);
            UpdateState(items, false);
            return;
        }

        // After that retry, every game is used rather than an empty list.
        if (DataFilter.GamesFilter.IsEmpty && !facets.Any())
            facets = DataFilter.GamesFilter.AllFacets;

        FilteredIds = facets
            .Cast<ISelectableModel<IMultiGameGame>>()
            .Select(f => f.Model.Id.Id);
        CustomFacet.BeginEdit();
        CustomFacet.MaxValue = FilteredIds.Count();
        if (IsEmpty)
            CustomFacet.SelectedValue = CustomFacet.MaxValue;
        CustomFacet.EndEdit();
    }

    protected override bool IsFiltered(IMultiGameAtBatEvent atBatEvent, int value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);
        // Without an id list or a chosen count, nothing is excluded.
        if (FilteredIds == null) return false;
        if (!CustomFacet.IsSelected) return false;
        // For ids [A, B, C] with selected value 2, events from game C are excluded.
        return !FilteredIds
            .Take(CustomFacet.SelectedValue)
            .Any(id => id == atBatEvent.AtBat.InningHalf.Inning.Game.Id.Id);
    }
}
