/*
 * A game-selection filter over per-game stats, evaluated on the client, with one numbered facet
 * per game. Facets are rebuilt from a stats list and can be selected in bulk by the away, loss and
 * non-conference flags. The selection is saved and restored as game ids. Once a subclass calls
 * InitializeFacetsNumeration, every change to the visible facets renumbers them by date.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Common;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Utils;

namespace TelvaRia.Model.DataFilters.Games;

public abstract class GamesFilterBase<TFilter> : TeamDependentFilter<TFilter, BasketballGameStats>, IGamesFilter where TFilter : DataFilterValueFacetGroup<TFilter, BasketballGameStats>, IDataFilter, new()
{
    protected GamesFilterBase() : base(CreateModelComparer())
    {
    }

    public override bool IsServerFilter => false;

    public override bool LeaderboardsDisabled { get; } = true;

    public override void CreateFacets(IEnumerable<BasketballGameStats> gamesStats, bool preserveSelection = false)
    {
        // Each call discards the previous facets and builds one per game, then RefreshState runs
        // against the new list.
        var facets = gamesStats.Select(item => new NumberedFilterFacet<BasketballGameStats>(this, item, ValuePredicate));
        _allFacets.Clear();
        _allFacets.AddRange(facets);

        RefreshState();
    }

    public void SelectFacetsByCategory(bool? awaySelected, bool? loosesSelected, bool? nonConferenceSelected)
    {
        AllFacets.OfType<SelectableModel<BasketballGameStats>>()
            .DoNow(facet =>
            {
                // Each flag is tri-state: null ignores that criterion, and a facet whose flags are
                // all null keeps its current selection.
                var isSelected = CombineConditions(
                    (awaySelected, facet.Model.Away),
                    (loosesSelected, facet.Model.IsLoss),
                    (nonConferenceSelected, facet.Model.IsNonConference.Value));
                if (isSelected.HasValue)
                {
                    facet.IsSelected = isSelected.Value;
                }
            });
    }

    protected override void LoadSelection(DataFiltersSelectionState source)
    {
        // Matches the saved GamesIds against each facet's Game.Id.
        SelectFrom(source.Games.GamesIds, st => st.Game.Id);
    }

    protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
    {
        selectionState.Games = new GamesFilterSelectionState
        {
            Team = TeamFilterSelectionState.Create(TeamContext),
            GamesIds = Selected.Select(game => game.Game.Id).ToArray()
        };
    }

    public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
    {
        return filtersState.Games;
    }

    public string GetGamesSummary()
    {
        // Without a team context, the league id passed is 0.
        return AllFacets.OfType<SelectableModel<BasketballGameStats>>().GetGamesSummary((uint?)TeamContext?.LeagueId.Iid ?? 0);
    }

    public GameType GetSelectedGameTypes()
    {
        return AllFacets.OfType<SelectableModel<BasketballGameStats>>().GetSelectedGameTypes();
    }

    protected void InitializeFacetsNumeration()
    {
        VisibleFacets.ObserveCollectionChanged().Subscribe(_ => OnVisibleFacetsCollectionChanged());
    }

    private void OnVisibleFacetsCollectionChanged()
    {
        VisibleFacets.OfType<NumberedFilterFacet<BasketballGameStats>>()
            .OrderBy(facet => facet.Model.Date).DoNow(
                (index, facet) => facet.Number = index + 1);
    }

    private static IComparer<BasketballGameStats> CreateModelComparer()
    {
        return new EntityComparer<BasketballGameStats>(stats => stats.Date, true);
    }

    internal static bool? MatchCondition(bool? filter, bool value)
    {
        if (filter.HasValue)
        {
            // A null filter means no condition and yields null rather than a match.
            return filter.Value == value;
        }
        return null;
    }

    internal static bool? CombineConditions(params (bool? Filter, bool Value)[] conditions)
    {
        // Example: flags (true, null, false) for an away, non-conference game give true, null,
        // then false, so the result is false; all-null flags give null.
        bool anyMatched = false;
        foreach (var condition in conditions)
        {
            var result = MatchCondition(condition.Filter, condition.Value);
            if (result == false)
            {
                return false;
            }
            if (result == true)
            {
                anyMatched = true;
            }
        }
        if (!anyMatched)
        {
            return null;
        }
        return true;
    }
}
