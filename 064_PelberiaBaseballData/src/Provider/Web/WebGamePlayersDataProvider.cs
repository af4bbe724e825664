/*
 * Reads and writes baseball game players through the web client's Baseball.GamePlayers endpoints.
 * Reads go through the client's GetAll, which is handed a lambda taking a skip offset, so paging
 * is left to that helper. Deleting by game first fetches those games' players, then deletes them
 * by their ids. Several methods return early on an empty id list without calling the client.
 */
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebGamePlayersDataProvider : WebDataProviderBase<BaseballGamePlayer>, IGamePlayerDataProvider
{
    internal WebGamePlayersDataProvider(ISynergyClient webClient, IdFactory idFactory)
        : base(webClient, idFactory)
    {
    }

    /// <summary>
    /// Local is not supported by this provider, and reaching it through the interface always
    /// throws.
    /// </summary>
    IGamePlayerDataProvider IGamePlayerDataProvider.Local => throw new InvalidOperationException();

    public async Task<IEnumerable<BaseballGamePlayer>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
    {
        if (gameIds.IsEmpty())
        {
            return [];
        }

        // One GetAll call per game id is started before any is awaited, so the games are fetched
        // concurrently; ToArray starts the tasks once instead of again on each enumeration.
        var tasks = gameIds
            .Select(gameId => _webClient.GetAll(o => _webClient.Baseball.GamePlayers.GetByGame(gameId, skip: o.Skip, cancellationToken: cancellation), cancellation: cancellation))
            .ToArray();
        // Awaiting all tasks here lets Result below be read without blocking, and a failure in any
        // fetch throws instead of returning a partial list.
        await Task.WhenAll(tasks);

        // Players come back grouped by game in the order the ids were given; for ids A then B, all
        // of A's players precede B's.
        return tasks.SelectMany(task => task.Result);
    }

    public override Task<IEnumerable<BaseballGamePlayer>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        if (ids.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<BaseballGamePlayer>());
        }

        return _webClient.GetAll(o => _webClient.Baseball.GamePlayers.Get(ids, skip: o.Skip, cancellationToken: cancellation));
    }

    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<BaseballGamePlayer> gamePlayers)
        => _webClient.Baseball.GamePlayers.Create(gamePlayers);

    protected override Task<Response> UpdateCore(IEnumerable<BaseballGamePlayer> gamePlayers)
        => _webClient.Baseball.GamePlayers.Update(gamePlayers);

    public Task DeleteById(IEnumerable<string> gamePlayerIds)
    {
        if (gamePlayerIds.IsEmpty()) return Task.CompletedTask;

        return _webClient.Baseball.GamePlayers.Delete(gamePlayerIds);
    }

    public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
    {
        // This fetch passes no cancellation token; when the games have no players, DeleteById gets
        // an empty list and makes no call.
        var players = await GetByGame(gameIds);

        await DeleteById(players.Select(gp => gp.Id));
    }

    Task IGamePlayerDataProvider.Delete(IReadOnlyDictionary<string, IEnumerable<string>> gamePlayerIdsByGameId)
        => DeleteById(gamePlayerIdsByGameId.SelectMany(x => x.Value));

    public Task Undelete(IEnumerable<string> gamePlayerIds)
    {
        if (gamePlayerIds.IsEmpty()) return Task.CompletedTask;

        return _webClient.Baseball.GamePlayers.Restore(gamePlayerIds);
    }

    public async Task<IEnumerable<MergePlayerGameSummary>> GetMergeSummaries(string playerId, Datasource datasource, bool isBaseball, CancellationToken cancellation = default)
    {
        var players = await _webClient.Baseball.GamePlayers
            .GetMergeSummaries(playerId, datasource, isBaseball, cancellation: cancellation);

        return players.ThrowIfError();
    }

    public Task<IEnumerable<BaseballGamePlayer>> GetExternalById(IEnumerable<string?> ids, CancellationToken cancellation = default)
    {
        // Null entries inside a non-empty id sequence are passed to the client unchanged.
        return ids.IsEmpty() ? Task.FromResult(Enumerable.Empty<BaseballGamePlayer>()) : _webClient.Baseball.GamePlayers.GetExternalByIds(ids, cancellation); ;
    }
}
