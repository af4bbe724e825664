/*
 * Base for facet groups over PlayerSeasonId that test at-bat events against a chosen player
 * season. InitDefault sets IsFiltered as the predicate. IsFiltered finds the event's player for
 * the current PlayerType, and for baserunner filters also the batter who ran after his own at-bat.
 * It returns true unless the season matches and one of those players is the selected one. Facet
 * creation and state updates run only while TryUpdateFacets is set, and the indexer reaches a
 * single facet by player, season and team.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Model.DataFilters;

public abstract class PlayerSeasonsFilterBase : DataFilterValueFacetGroup<PlayerSeasonId>, IApplyableToPitcherOrBatter
{
    private PlayerFilterType _playerType;

    internal PlayerSeasonsFilterBase()
    {
        // ShortSummary depends on how many items are selected, so each change to the selection
        // announces it.
        Selected.Changed
            .Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    protected void InitDefault()
    {
        // The second argument throws if it is ever called.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, PlayerSeasonId>(IsFiltered),
            _ => throw new InvalidOperationException("[PlayerSeasonsFilterBase]Not supposed to get value from getter!"));
    }

    internal bool TryUpdateFacets { get; set; }

    public PlayerFilterType PlayerType
    {
        get => _playerType;
        private set => this.RaiseAndSetIfChanged(ref _playerType, value);
    }

    PlayerFilterType IApplyableToPitcherOrBatter.ApplyToPlayerType
    {
        get => PlayerType;
        set => PlayerType = value;
    }

    public override string Summary => string.Join("; ", Selected.Select(id => id.Name));

    /// <summary>
    /// With zero or one item selected, the base summary is used; with three selected, the result is
    /// "(3)".
    /// </summary>
    public override string ShortSummary => Selected.Count <= 1 ? base.ShortSummary : $"({Selected.Count})";

    public bool this[EntityId playerId, EntityId seasonId, EntityId teamId]
    {
        get => GetFacet(playerId, seasonId, teamId).IsSelected;
        set => GetFacet(playerId, seasonId, teamId).IsSelected = value;
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        // While TryUpdateFacets is false, the existing facets and their state are kept unchanged.
        if (!TryUpdateFacets)
        {
            return;
        }

        base.CreateFacets(items, preserveSelection);
    }

    public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items)
    {
        if (!TryUpdateFacets)
        {
            return;
        }

        base.UpdateState(items);
    }

    private Player GetPlayer(IMultiGameAtBatEvent atBatEvent, EntityId preferredPlayerId)
    {
        // Pitcher, batter and catcher come straight from the shifts. Baserunner and fielder search
        // for the preferred player id. A fielder is looked for only on hits or pick-off events.
        // Any other type gives null.
        return PlayerType switch
        {
            PlayerFilterType.Pitcher => atBatEvent.PitcherShift?.Player,
            PlayerFilterType.Batter => atBatEvent.BatterShift?.Player,
            PlayerFilterType.Baserunner => atBatEvent.StartRunnersOnBase.Runners
                .Where(r => r?.Player?.Id == preferredPlayerId)
                .Select(r => r.Player)
                .FirstOrDefault(),
            PlayerFilterType.Fielder => atBatEvent.Result.IsHit() || atBatEvent.AtBatEventType.IsPickOffEvent()
                ? atBatEvent.Fielders
                    .Where(f => f?.Fielder?.Player?.Id == preferredPlayerId)
                    .Select(f => f.Fielder.Player)
                    .FirstOrDefault()
                : default,
            PlayerFilterType.Catcher => atBatEvent.CatcherShift?.Player,
            _ => null
        };
    }

    private Player GetHitterWithRuns(IMultiGameAtBatEvent atBatEvent, EntityId preferredPlayerId)
    {
        // The batter counts only for a baserunner filter, and only when he is the preferred
        // player, the event is the last pitch of the at-bat, the at-bat was not a strikeout, and
        // the base runnings include him.
        var hitter = atBatEvent.BatterShift?.GamePlayer?.Player;
        return PlayerType != PlayerFilterType.Baserunner
            || hitter is null
            || hitter.Id != preferredPlayerId
            || atBatEvent.BaseRunnings.IsEmpty()
            || !atBatEvent.IsLastPitchInAtBat
            || atBatEvent.AtBat.Result.IsStrikeout()
            || !atBatEvent.BaseRunnings.Any(br => br.Runner.Player.Id.Equals(hitter.Id))
                ? null
                : hitter;
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, PlayerSeasonId playerSeason)
    {
        Player player = GetPlayer(atBatEvent, playerSeason.Player);
        Player hitterWithRuns = GetHitterWithRuns(atBatEvent, playerSeason.Player);

        // With no matching player from either source, the event is reported as filtered.
        if (player is null && hitterWithRuns is null)
        {
            return true;
        }

        // For example, if the season matches and the selected player is the pitcher found, the
        // result is false; a different season alone gives true.
        return playerSeason.Season != atBatEvent.AtBat.InningHalf.Inning.Game.Season.Id
            || (playerSeason.Player != player?.Id && playerSeason.Player != hitterWithRuns?.Id);
    }

    /// <summary>
    /// The message of the ArgumentException names all three ids of the facet that was looked for.
    /// </summary>
    private ISelectableModel GetFacet(EntityId playerId, EntityId seasonId, EntityId teamId)
        => GetFacet(ps => ps.Player == playerId && ps.Season == seasonId && ps.Team == teamId, () => new ArgumentException($"Facet for player '{playerId}', season '{seasonId}', team '{teamId}' not found."));
}
