/*
 * Routes reads and writes of baseball game events between a web provider and a local provider,
 * using helpers inherited from the base class (Query, Execute, Insert, Update, Delete, Save).
 * Every event is attached to its game as the parent aggregate root. When GetByGame is served from
 * the web and the context says that game should sync offline, the web results are written into the
 * permanent store. A few operations pick Web or Local directly from the login and online state.
 */
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Model;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Operations;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// The constructor passes a web and a local IGameEventDataProvider and a changes store to the base
/// class; the helper calls below hand it lambdas for both sides.
/// </summary>
internal sealed class GameEventsDataProvider : AggRootChildDataProviderBase<BaseballEventEntity, IGameEventDataProvider>
    , IGameEventDataProvider
{
    /// <summary>
    /// Used only by GetByGame, to refresh the stored events for a game from web results.
    /// </summary>
    private readonly IPermanentStore<BaseballEventEntity> _store;

    internal GameEventsDataProvider(IOfflineSupportDataProviderContext context, IGameEventDataProvider webBaseballEvents, IGameEventDataProvider localBaseballEvents, IPermanentStore<BaseballEventEntity> store, IChangesStore<BaseballEventEntity> changesStore)
        : base(context, webBaseballEvents, localBaseballEvents, changesStore)
    {
        _store = store;
    }

    /// <summary>
    /// Changes are keyed by the owning game, so every event's parent is the pair of its Game.Id and
    /// AggregateRootType.Game.
    /// </summary>
    protected override (string, AggregateRootType) GetParentId(BaseballEventEntity child)
    {
        return (child.Game.Id, AggregateRootType.Game);
    }

    public Task<IEnumerable<BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        // The condition is a constant false and no web-result callback is given, so this query
        // never writes to _store.
        return Query(
            p => p.GetById(ids, cancellation),
            () => false,
            cancellation: cancellation,
            caller: nameof(GetById));
    }

    public Task<IEnumerable<BaseballEventEntity>> GetByGame(string gameId, Datasource source, bool ignoreUserScopes = false, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GetByGame(gameId, source, ignoreUserScopes, cancellation),
            () => _context.AggregateRootExists(gameId, AggregateRootType.Game),
            webEvents =>
            {
                // RefreshWithDelete gets the web events and a function that reads the local copy
                // for the same game and source. The local read leaves ignoreUserScopes at its
                // default of false.
                if (_context.ShoudSyncToOffline(gameId, AggregateRootType.Game))
                {
                    return _store.RefreshWithDelete(webEvents, () => Local.GetByGame(gameId, source, cancellation: cancellation), cancellation);
                }
                else
                {
                    return Task.CompletedTask;
                }
            },
            cancellation: cancellation,
            caller: nameof(GetByGame));
    }

    /// <summary>
    /// This bypasses Query. It checks for cancellation first, throws if no user is logged in, and
    /// then calls Local when offline or Web otherwise.
    /// </summary>
    public Task<(string, int)> GetGameEventsAsJson(string baseUrl, string gameId, Datasource datasource, string accessToken, bool isBaseball, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        if (!IsLoggedIn)
        {
            throw DataOperationCancelledException.NoLoggedInUser();
        }

        return IsOffline
            ? Local.GetGameEventsAsJson(baseUrl, gameId, datasource, accessToken, isBaseball, cancellation)
            : Web.GetGameEventsAsJson(baseUrl, gameId, datasource, accessToken, isBaseball, cancellation);
    }

    public Task<IEnumerable<string>> GetEventAssets(IEnumerable<string> gameIds, Source source, Datasource datasource, bool asLoggedOnly = false, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GetEventAssets(gameIds, source, datasource, asLoggedOnly, cancellation),
            () => Extensions.AllGamesSyncedToOffline(_context, gameIds),
            cancellation: cancellation,
            caller: nameof(GetEventAssets));
    }

    public Task<IEnumerable<EventReportResult>> GenerateMultiGameReport(IEnumerable<string> expressions, Source source, IEnumerable<EventType> eventTypes, Action<GetAllLoadProgress> statusCallback, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GenerateMultiGameReport(expressions, source, eventTypes, statusCallback, cancellation),
            () => false,
            cancellation: cancellation,
            caller: nameof(GenerateMultiGameReport));
    }

    /// <summary>
    /// Insert and Update give the base helper both a web and a local writer. The same noQaMode, and
    /// for Update the same phase, reach whichever writer runs.
    /// </summary>
    public Task Insert(IEnumerable<BaseballEventEntity> events, bool noQaMode)
        => Insert(
            events,
            webEvents => Web.Insert(webEvents, noQaMode),
            localEvents => Local.Insert(localEvents, noQaMode));

    public Task Update(IEnumerable<BaseballEventEntity> events, bool noQaMode, LoggingPhase phase = LoggingPhase.Unknown)
        => Update(
            events,
            webEvents => Web.Update(webEvents, noQaMode, phase),
            localEvents => Local.Update(localEvents, noQaMode, phase));

    /// <summary>
    /// This is an explicit interface implementation, so it can only be called through
    /// IGameEventDataProvider.
    /// </summary>
    Task IGameEventDataProvider.DeleteById(IEnumerable<string> eventIds, bool noQaMode)
        => Execute(
            p => p.DeleteById(eventIds, noQaMode),
            caller: nameof(IGameEventDataProvider.DeleteById));

    public async Task DeleteByGameAndSource(string gameId, Datasource source, bool? cleanChangeStore = null)
    {
        // If cleanChangeStore is true, or it is null while online, the delete runs through Execute
        // with true passed on. If it is false while online, the method throws.
        if (cleanChangeStore == true || (cleanChangeStore == null && IsOnline))
        {
            await Execute(
                p => p.DeleteByGameAndSource(gameId, source, true),
                caller: nameof(DeleteByGameAndSource));
        }
        else
        {
            if (cleanChangeStore == false && IsOnline)
            {
                throw new NotSupportedException("NoQaMode not known.");
            }

            // For example, with cleanChangeStore null while offline, the game's events are read,
            // grouped by Game.Id into a map of game id to event ids, and deleted with noQaMode
            // false. A null value when neither IsOnline nor IsOffline holds does nothing.
            if (cleanChangeStore == false || (cleanChangeStore == null && IsOffline))
            {
                var events = await GetByGame(gameId, source);
                await Delete(
                        events.GroupBy(e => e.Game.Id).ToDictionary(g => g.Key, g => g.Select(e => e.Id)),
                        false);
            }
        }
    }

    /// <summary>
    /// The plain game-id keys become (id, Game) tuple keys, which is the form the base Delete
    /// expects.
    /// </summary>
    public Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> eventIdsByGameId, bool noQaMode)
        => Delete(
            eventIdsByGameId.ToDictionary(x => (x.Key, AggregateRootType.Game), x => x.Value),
            webEvents => Web.DeleteById(webEvents, noQaMode),
            localEvents => Local.DeleteById(localEvents, noQaMode));

    /// <summary>
    /// Undelete only ever goes to Web, through ExecuteOnlineOnly.
    /// </summary>
    public Task Undelete(IEnumerable<string> eventIds)
        => ExecuteOnlineOnly(() => Web.Undelete(eventIds), nameof(Undelete));

    public Task Save(IEnumerable<BaseballEventEntity> eventsToInsert, IEnumerable<BaseballEventEntity> eventsToUpdate, IReadOnlyDictionary<string, IEnumerable<string>> eventsToDeleteByGameId, bool noQaMode, LoggingPhase phase = LoggingPhase.Unknown)
    {
        // The keys become (id, Game) tuples for the base class, and the lambda turns them back
        // into plain game ids via rootId before calling Web or Local.
        return Save(
            eventsToInsert,
            eventsToUpdate,
            eventsToDeleteByGameId.ToDictionary(x => (x.Key, AggregateRootType.Game), x => x.Value),
            (mode, eventsToInsert, eventsToUpdate, eventsToDelete) =>
            {
                // The base class chooses the mode; Offline writes nothing, and any other unlisted
                // mode throws.
                return mode switch
                {
                    OfflineDataMode.Offline => Task.CompletedTask,
                    OfflineDataMode.Online => Web.Save(
                        eventsToInsert,
                        eventsToUpdate,
                        eventsToDelete.ToDictionary(x => x.Key.rootId, x => x.Value),
                        noQaMode,
                        phase),
                    OfflineDataMode.Local => Local.Save(
                        eventsToInsert,
                        eventsToUpdate,
                        eventsToDelete.ToDictionary(x => x.Key.rootId, x => x.Value),
                        noQaMode,
                        phase),
                    _ => throw new NotSupportedException<OfflineDataMode>(mode),
                };
            });
    }
}
