/*
 * Supplies possession events for customer tags, optionally narrowed by the team, games, opponents
 * and primary-defenders filters from the tag-reports state. FetchEvents must run first: it loads
 * the requested IDs through the cache, remembers them as the full ID list and marks the provider
 * initialized. Each later GetEvents call reloads that remembered list from the cache, keeps the
 * events possessed by the given non-placeholder tags, applies the current composite filter and
 * returns both the unfiltered and the filtered sets. GetFilteredEvents is the single-tag shortcut
 * that keeps only the filtered half.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Opponents;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Tags;

public class PossessionEventsProvider : IPossessionEventsProvider
{
    private readonly IPossessionEventsCache _possessionEventsCache;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;

    /// <summary>
    /// The ID list given to the latest FetchEvents call. GetEvents reads it again on every call,
    /// and a later FetchEvents replaces it.
    /// </summary>
    private IReadOnlyCollection<uint> _allEventIds;

    public PossessionEventsProvider(
        IPossessionEventsCache possessionEventsCache,
        ITagReportsStateProvider tagReportsStateProvider)
    {
        _possessionEventsCache = possessionEventsCache;
        _tagReportsStateProvider = tagReportsStateProvider;
    }

    public bool IsInitialized { get; private set; }

    /// <inheritdoc />
    public async Task<IReadOnlyCollection<PossessionEvent>> FetchEvents(
        IReadOnlyCollection<uint> eventIds, CancellationToken cancellationToken = default)
    {
        var events = await _possessionEventsCache.GetEvents(eventIds, cancellationToken);
        // The IDs are stored only after the cache call returns, so a cancelled or failing fetch
        // leaves the previous list and initialization state unchanged.
        _allEventIds = eventIds;

        IsInitialized = true;
        return events;
    }

    public async Task<IReadOnlyCollection<PossessionEvent>> GetFilteredEvents(
        ICustomerTagViewModel customerTag, CancellationToken cancellationToken = default)
    {
        var (_, filteredEvents) = await GetEvents([customerTag], cancellationToken);
        return filteredEvents;
    }

    public async Task<(IReadOnlyCollection<PossessionEvent> UnfilteredEvents, IReadOnlyCollection<PossessionEvent> FilteredEvents)> GetEvents(IReadOnlyCollection<ICustomerTagViewModel> customerTags, CancellationToken cancellationToken = default)
    {
        // Without a prior FetchEvents there is no ID list to reload, so the call fails at once.
        if (!IsInitialized)
            throw new InvalidOperationException("Provider has not been initialized.");

        // Filter out placeholder tags and collect a set of possession IDs
        var eventIdsSet = customerTags
            .Where(t => !t.IsPlaceholder)
            .SelectMany(t => t.Model.Possessions)
            .ToHashSet();

        var filter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
        // Events outside the stored ID list are never returned, even if a tag lists them. Tags
        // that list no possessions give empty results.
        var allEvents = (await _possessionEventsCache.GetEvents(_allEventIds, cancellationToken))
            .Where(e => eventIdsSet.Contains(e.Id.Iid)).ToArray();

        var filteredEvents = FilterEvents(filter, allEvents);

        return (allEvents, filteredEvents);
    }

    private IReadOnlyCollection<PossessionEvent> FilterEvents(ICompositeFilter filter, IReadOnlyCollection<PossessionEvent> events)
    {
        var filteredEvents = new List<PossessionEvent>();

        var teamFilter = filter.GetChildFilter<TeamFilter>();
        var gamesFilter = filter.GetChildFilter<GamesFilter>();
        var opponentsFilter = filter.GetChildFilter<OpponentsFilter>();
        var defendersFilter = filter.GetChildFilter<PrimaryDefendersFilter>();

        // When every child filter is empty, all events pass and are returned as a fresh array.
        if (teamFilter.IsEmpty
            && gamesFilter.IsEmpty
            && opponentsFilter.IsEmpty
            && defendersFilter.IsEmpty)
        {
            return events.ToArray();
        }

        // Each selection becomes a hash set once per call rather than once per event. A null set
        // marks that filter as inactive, so its check passes every event.
        var selectedGamesIds = !gamesFilter.IsEmpty
            ? gamesFilter.Selected.Select(g => g.GameId).ToHashSet()
            : null;

        var selectedOpponentsIds = !opponentsFilter.IsEmpty
            ? opponentsFilter.Selected.Select(o => o.Id).ToHashSet()
            : null;

        var selectedDefendersIds = !defendersFilter.IsEmpty
            ? defendersFilter.Selected.Select(p => p.Id).ToHashSet()
            : null;

        foreach (var pe in events)
        {
            // An event is kept only when it passes all four checks, and the && chain stops at the
            // first check that fails.
            if (FilterEvent(teamFilter, pe)
                && FilterEventWithGames(selectedGamesIds, pe)
                && FilterEventWithOpponents(selectedOpponentsIds, pe)
                && FilterEventWithDefenders(selectedDefendersIds, pe))
            {
                filteredEvents.Add(pe);
            }
        }

        return filteredEvents;
    }

    private bool FilterEvent(TeamFilter filter, PossessionEvent possessionEvent)
    {
        if (filter.IsEmpty)
        {
            return true;
        }

        var seasonId = filter.SeasonId;
        var leagueId = filter.LeagueId;
        var divisionId = filter.DivisionId;
        var competitionId = filter.CompetitionId;
        var teamId = filter.TeamId;
        var defensive = filter.Defensive;

        var game = possessionEvent.Game;
        // Each non-empty criterion must match or the event is rejected. Empty criteria are
        // skipped.
        if (!seasonId.IsEmpty && seasonId != possessionEvent.Game.Season)
        {
            return false;
        }

        if (!teamId.IsEmpty)
        {
            if (teamId != game.HomeTeam.Id && teamId != game.AwayTeam.Id)
            {
                return false;
            }
        }

        if (!divisionId.IsEmpty)
        {
            // The division must match both the home team's and the away team's division, not just
            // one of them.
            if (divisionId != game.HomeTeam.Division.Id || divisionId != game.AwayTeam.Division.Id)
            {
                return false;
            }
        }

        if (!leagueId.IsEmpty)
        {
            if (leagueId != game.League)
            {
                return false;
            }
        }

        // A game with no competition yields null here, so that game fails whenever a competition
        // is selected.
        if (!competitionId.IsEmpty && competitionId != game.Competition?.Id)
        {
            return false;
        }

        // The defensive flag picks which side of the possession must be the filter's team: Defense
        // when the flag is set, Offense otherwise.
        if (defensive && possessionEvent.Defense != teamId)
        {
            return false;
        }

        if (!defensive && possessionEvent.Offense != teamId)
        {
            return false;
        }

        return true;
    }

    private bool FilterEventWithOpponents(HashSet<EntityId> selectedOpponentsIds, PossessionEvent possessionEvent)
    {
        if (selectedOpponentsIds == null)
            return true;

        // An event passes when either team in its game is among the selected opponents.
        return selectedOpponentsIds.Contains(possessionEvent.Game.HomeTeam.Id) ||
               selectedOpponentsIds.Contains(possessionEvent.Game.AwayTeam.Id);
    }

    private bool FilterEventWithDefenders(HashSet<EntityId> selectedDefendersIds, PossessionEvent possessionEvent)
    {
        if (selectedDefendersIds == null)
            return true;

        // Selected defenders are matched against the event's BPlayer field.
        return selectedDefendersIds.Contains(possessionEvent.BPlayer);
    }

    private bool FilterEventWithGames(HashSet<uint> selectedGamesIds, PossessionEvent possessionEvent)
    {
        if (selectedGamesIds == null)
            return true;

        return selectedGamesIds.Contains(possessionEvent.Game.Id.Iid);
    }
}
