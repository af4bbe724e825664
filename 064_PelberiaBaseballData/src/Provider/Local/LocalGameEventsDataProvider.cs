/*
 * Serves baseball event entities from the local permanent store for the event provider interface.
 * It covers lookups by id or by game and datasource, asset ids gathered from event video, and
 * writes routed to the base class's Insert, Update and DeleteById. Overloads carrying noQaMode or
 * a logging phase forward without using those values. The report and JSON methods return empty
 * results without touching the store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.Base;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Operations;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalGameEventsDataProvider :
    LocalAggRootChildDataProvider<BaseballEventEntity>,
    IGameEventDataProvider
{
    internal LocalGameEventsDataProvider(IPermanentStore<BaseballEventEntity> store, IChangesStore<BaseballEventEntity> changeStore, IdFactory idFactory) :
        base(store, changeStore, idFactory) {}

    IGameEventDataProvider IGameEventDataProvider.Local => this;

    public async Task<IEnumerable<BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = new())
    {
        // An empty id list returns at once, so neither the store query nor UpdateUtcDates runs.
        if(ids.IsEmpty())
        {
            return Enumerable.Empty<BaseballEventEntity>();
        }
        var result = await _store.QueryAsync(e => ids.Contains(e.Id), cancellation);
        result.UpdateUtcDates();
        return result;
    }

    public async Task<IEnumerable<BaseballEventEntity>> GetByGame(string gameId, Datasource source, bool ignoreUserScopes = false, CancellationToken cancellation = new())
    {
        // A token that is already cancelled throws here, before the store is queried.
        cancellation.ThrowIfCancellationRequested();
        // Datasource values are compared as integers, and an event matches only when both its game
        // id and its datasource equal the arguments.
        var result = await _store.QueryAsync(e => e.Game.Id == gameId && (int)e.Datasource == (int)source, cancellation);
        result.UpdateUtcDates();
        return result;
    }

    public Task<(string Json, int TotalRawEvents)> GetGameEventsAsJson(string baseUrl, string gameId, Datasource datasource, string accessToken, bool isBaseball, CancellationToken cancellation = new())
    {
        return Task.FromResult((string.Empty, 0));
    }

    public async Task<IEnumerable<string>> GetEventAssets(IEnumerable<string> gameIds, Source source, Datasource datasource, bool asLoggedOnly = false, CancellationToken cancellation = new())
    {
        if (!gameIds.Any())
        {
            return Enumerable.Empty<string>();
        }
        var events = await _store.QueryAsync(e => (int)e.Datasource == (int)datasource && e.Game != null && gameIds.Contains(e.Game.Id), cancellation);
        // Collects distinct asset ids from event video. Null groups, tracks and segments add
        // nothing, asLoggedOnly keeps only tracks whose IsAsLogged is true, and null or empty
        // AngleVideoId values are dropped, so several events sharing one video id yield it once.
        return events
            .Select(e => e.VideoGroup)
            .SelectMany(g => g?.VideoTracks ?? Enumerable.Empty<VideoTrack>())
            .Where(t => !asLoggedOnly || t?.IsAsLogged() == true)
            .SelectMany(t => t?.Segments ?? Enumerable.Empty<VideoTrackSegment>())
            .Select(s => s?.Video?.AngleVideoId)
            .Where(assetId => !string.IsNullOrEmpty(assetId))
#pragma warning disable CS8603
            .Distinct();
#pragma warning restore CS8603
    }

    Task<IEnumerable<EventReportResult>> IGameEventDataProvider.GenerateMultiGameReport(IEnumerable<string> expressions, Source source, IEnumerable<EventType> eventTypes, System.Action<Client.GetAllLoadProgress> statusCallback, CancellationToken cancellation) => Task.FromResult(Enumerable.Empty<EventReportResult>());

    protected override void Prepare(IEnumerable<BaseballEventEntity> events)
    {
        base.Prepare(events);

        // After the base preparation, any event with a null or empty EventId gets a fresh id from
        // the id factory, and existing ids are kept.
        foreach(var @event in events)
        {
            if (string.IsNullOrEmpty(@event.EventId))
            {
                @event.EventId = _idFactory.CreateId();
            }
        }
    }

    public Task Insert(IEnumerable<BaseballEventEntity> events, bool noQaMode) => Insert(events);
    public Task Update(IEnumerable<BaseballEventEntity> events, bool noQaMode, LoggingPhase phase = LoggingPhase.Unknown) => Update(events);
    public Task DeleteById(IEnumerable<string> eventIds, bool noQaMode) => DeleteById(eventIds);

    public Task DeleteByGameAndSource(string gameId, Datasource source, bool? cleanChangeStore = null)
    {
        // A null cleanChangeStore counts as false. The one game id becomes a single-element parent
        // list, and the loader and predicate both filter on that game and source.
        return DeleteByParent(
            parentIds: [gameId],
            cleanChangeStore: cleanChangeStore ?? false,
            getChildrenByParents: () => GetByGame(gameId, source),
            selector: e => gameId == e.Game.Id && (int)e.Datasource == (int)source
        );
    }

    /// <summary>
    /// Only the dictionary's values are used: event ids from every game are flattened into one
    /// delete, and the game keys are ignored.
    /// </summary>
    public Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> eventIdsByGameId, bool noQaMode) => DeleteById(eventIdsByGameId.SelectMany(x => x.Value), noQaMode);

    public async Task Save(IEnumerable<BaseballEventEntity> eventsToInsert, IEnumerable<BaseballEventEntity> eventsToUpdate, IReadOnlyDictionary<string, IEnumerable<string>> eventsToDeleteByGameId, bool noQaMode, LoggingPhase phase = LoggingPhase.Unknown)
    {
        // The three steps run in sequence, so all deletes complete before updates begin, and
        // updates complete before inserts.
        await Delete(eventsToDeleteByGameId, noQaMode);
        await Update(eventsToUpdate, noQaMode, phase);
        await Insert(eventsToInsert, noQaMode);
    }
}
