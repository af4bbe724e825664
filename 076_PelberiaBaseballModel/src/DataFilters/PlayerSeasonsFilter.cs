/*
 * Holds a player-season selection that lives inside a parent DataFilter and is sent to the server.
 * Facets are sorted by season. The chosen player seasons are saved into the persisted selection
 * state. On load, facets are built for the saved ids and each one is selected again. Validity is
 * announced again when the filter's emptiness changes or the parent's main player changes, and the
 * loaded token is the filter's string expression.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Common.FilteringModel;
using Pelberia.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PlayerSeasonsFilter : PlayerSeasonsFilterBase, ILoadableDataFilter, ILoadableFacet
{
    private readonly DataFilter _parent;

    internal PlayerSeasonsFilter(DataFilter parent)
    {
        _parent = parent;
        InitDefault();

        // IsValid depends on IsEmpty, so a change to IsEmpty must also announce IsValid to
        // bindings.
        // IsValid also depends on the main player, so picking one announces it as well.
        this.WhenAnyValue(f => f.IsEmpty)
            .Merge(parent?.MainPlayerFilter?.Facet.WhenAnyValue(f => f.PlayerId).Select(_ => false) ?? Observable.Empty<bool>())
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(IsValid));
            });
    }

    public override bool IsServerFilter => true;

    public bool IsPlayerHistoryOpen { get; set; }

    /// <summary>
    /// True when there is no parent or no main player filter (the null chain gives null, which is
    /// not false), or when the main player id is empty, or when at least one season is selected.
    /// For example, if a main player is picked and nothing is selected, the result is false.
    /// </summary>
    public override bool IsValid => _parent?.MainPlayerFilter?.PlayerId.IsEmpty != false || !IsEmpty;
    public object LoadedToken { get; set; }

    protected override IComparer<PlayerSeasonId> CreateModelComparer()
        => new SelectorComparer<PlayerSeasonId, EntityId>(ps => ps.Season, false);

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        // An empty selection leaves selectionState.PlayerSeasons as it was rather than writing an
        // empty array.
        if (IsEmpty)
        {
            return;
        }

        // Each selected id is copied field by field into a new PlayerSeasonId, so the saved array
        // does not hold the instances in Selected.
        selectionState.PlayerSeasons = Selected
            .Select(id => new PlayerSeasonId { Name = id.Name, Player = id.Player, League = id.League, Season = id.Season, LeagueName = id.LeagueName, SeasonName = id.SeasonName, Team = id.Team, TeamName = id.TeamName })
            .ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        if (source.State.PlayerSeasons is null)
        {
            return;
        }

        // Nulls are removed first; only the remaining entries are used below.
        PlayerSeasonId[] psIds = source.State.PlayerSeasons.Where(id => id is not null).ToArray();
        if (!psIds.Any()) return;

        // Facets must exist first, because the indexer looks a facet up and throws
        // ArgumentException when none matches.
        CreateFacets(psIds);

        foreach (PlayerSeasonId psId in psIds)
        {
            // A facet is matched on player, season and team only; the name fields of the saved id
            // play no part.
            this[psId.Player, psId.Season, psId.Team] = true;
        }
    }

    /// <summary>
    /// The rootFilter argument is not used; the token depends only on this filter's own expression.
    /// </summary>
    public object CreateLoadedToken(IDataFilter rootFilter)
        => this.GetStringExpression();

    public void ClearLoadedData()
        => LoadedToken = null;
}
