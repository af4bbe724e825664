/*
 * Reads, updates, deletes and restores assets through the client's Asset.Assets web endpoints.
 * Lookups by game or practice session send one request per id, run them concurrently and flatten
 * the results. The two upload-status methods reduce per-root angle rows to a map from angle id to
 * whether every row is uploaded. Both update paths share a helper that tries a batch call first
 * and falls back to per-asset calls when the batch reports a missing asset. Deletes by game or
 * session first load the assets for those roots, then delete their ids in parallel.
 */
using JetBrains.Annotations;

using Pelberia.Api.Commands.Assets;
using Pelberia.Baseball.Model;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Assets;

namespace Pelberia.Baseball.Data.Provider.Web
{
    using Asset = LanvaLix.Assets.Asset;

    internal sealed class WebAssetsDataProvider : WebDataProviderBase<Asset>, IAssetDataProvider
    {
        internal WebAssetsDataProvider([NotNull] IPelberiaClient webClient, IdFactory idFactory)
            : base(webClient, idFactory)
        {
        }

        /// <summary>
        /// Any access throws InvalidOperationException, so callers must not ask this web provider
        /// for a local one.
        /// </summary>
        IAssetDataProvider IAssetDataProvider.Local => throw new System.InvalidOperationException();

        public override async Task<IEnumerable<Asset>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            // Pages are fetched in parallel by skip offset, and each page request carries the full
            // id list.
            var assets = await _webClient
                .LoadAllParallelPaged((o) => _webClient.Asset.Assets.Get(ids, o.Skip, cancellationToken: cancellation));

            return assets;
        }

        public async Task<IEnumerable<Asset>> GetByAggRoot(IEnumerable<(string aggRootId, AggregateRootType aggRootType)> aggRoots, CancellationToken cancellation = default)
        {
            // Grouping by root type sends one dispatch per type: two games and one session become
            // two groups, so GetByGame gets 2 ids and GetBySession gets 1.
            var tasks = aggRoots
                .GroupBy(x => x.aggRootType)
                .Select(g => GetByAggRoot(g.Select(x => x.aggRootId), g.Key, cancellation))
                .ToArray();

            // Awaiting every task first means the Result reads below never block, and the first
            // failure is rethrown here.
            await Task.WhenAll(tasks);

            return tasks.SelectMany(task => task.Result);
        }

        /// <summary>
        /// None yields an empty result without a request, and any other unlisted type throws.
        /// </summary>
        private Task<IEnumerable<Asset>> GetByAggRoot(IEnumerable<string> aggRootIds, AggregateRootType aggRootType, CancellationToken cancellation = default) =>
            aggRootType switch
            {
                AggregateRootType.None => Task.FromResult(Enumerable.Empty<Asset>()),
                AggregateRootType.Game => GetByGame(aggRootIds, cancellation),
                AggregateRootType.PracticeSession => GetBySession(aggRootIds, cancellation),
                _ => throw new NotSupportedException<AggregateRootType>(aggRootType),
            };

        private async Task<IEnumerable<Asset>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
        {
            // One request per game id; the calls run concurrently.
            var tasks = gameIds
                .Select(gameId => _webClient.Asset.Assets.GetByGameId(gameId, cancellationToken: cancellation))
                .ToArray();

            await Task.WhenAll(tasks);

            // Each response wraps its asset list in Result, which is flattened into one sequence.
            return tasks.SelectMany(task => task.Result.Result);
        }

        private async Task<IEnumerable<Asset>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            var tasks = sessionIds
                .Select(sessionId => _webClient.Asset.Assets.GetByPracticeSessionId(sessionId, cancellationToken: cancellation))
                .ToArray();

            await Task.WhenAll(tasks);

            return tasks.SelectMany(task => task.Result.Result);
        }

        /// <summary>
        /// Example: rows for game g1 list angle a1 once as uploaded and once as not, giving {"g1":
        /// {"a1": false}}. Rows with an empty game id or angle id are dropped, and games with no
        /// rows are absent from the map.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetGamesAnglesUploadStatus(IEnumerable<string> gameIds, CancellationToken cancellation = default)
        {
            var all = await _webClient.Asset.Assets.GetAnglesPerGame(gameIds, cancellationToken: cancellation);

            return all.Result
                .Where(r => !string.IsNullOrEmpty(r.GameId))
                .GroupBy(r => r.GameId)       // Group by GameId
                .ToDictionary(
                    g => g.Key,               // GameId
                    g => (IReadOnlyDictionary<string, bool>)g.SelectMany(x => x.Angles)           // Flatten all AngleItems
                          .Where(a => !string.IsNullOrEmpty(a.Angle?.Id))
                          .GroupBy(a => a.Angle!.Id)          // Group by Angle.Id
                          .ToDictionary(gg => gg.Key, gg => gg.All(a => a.Uploaded)) // Angle.Id => all uploaded flags are true
                );
        }

        /// <summary>
        /// Same reduction as the game version, keyed by practice session id.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetPracticeSessionAnglesUploadStatus(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            var all = await _webClient.Asset.Assets.GetAnglesPerPracticeSessions(sessionIds, cancellationToken: cancellation);

            return all.Result
                .Where(r => !string.IsNullOrEmpty(r.PracticeSessionId))
                .GroupBy(r => r.PracticeSessionId) // Group by PracticeSessionId
                .ToDictionary(
                    g => g.Key, // PracticeSessionId
                    g => (IReadOnlyDictionary<string, bool>)g.SelectMany(x => x.Angles)          // Flatten all AngleItems
                          .Where(a => !string.IsNullOrEmpty(a.Angle?.Id))
                          .GroupBy(a => a.Angle!.Id)         // Group by Angle.Id
                          .ToDictionary(gg => gg.Key, gg => gg.All(a => a.Uploaded)) // Angle.Id => all uploaded flags are true
                );
        }

        protected override async Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<Asset> assets)
        {
            // The default token is passed, so this call cannot be cancelled from here.
            var serverGeneratedIds = await _webClient.Asset.Assets.Create(assets, cancellationToken: default);

            // The returned ids come from the server, and the error list is always empty.
            return new Response<IEnumerable<string>>
            {
                Result = serverGeneratedIds,
                Errors = new List<string>()
            };
        }

        private async Task<Response> Update(IEnumerable<Asset> assets, Func<Task<Response>> batchUpdate, Func<Asset, Task> itemUpdate)
        {
            var result = await batchUpdate();
            // The batch result is returned as is unless it failed with an error naming a requested
            // asset as not found.
            if (!result.Failed || !result.Errors.Exists(e => e.Contains("requested asset") && e.Contains("not found")))
            {
                return result;
            }

            // At least some assets do not exist in the backend
            // call individual assets update as a workaround instead.

            if (Helpers.Count(assets) == 1)
            {
                // A single asset the batch reported missing is treated as success without a retry.
                return new Response();
            }

            var tasks = assets.Select(asset => itemUpdate(asset)).ToArray();

            try
            {
                // Failures are swallowed here so every per-asset task finishes before the faulted
                // ones are inspected.
                await Task.WhenAll(tasks);
            }
            catch
            {
                // exceptions will be inspected later
            }

            // Faults whose message mentions "not found" (any case) or "404" are dropped, and an
            // AggregateException holding exactly one inner exception is unwrapped to that
            // exception.
            System.Exception[] exceptions = tasks
                .Where(t => t.IsFaulted)
                .Except(t => t.Exception.Message.Contains("not found", StringComparison.InvariantCultureIgnoreCase))
                .Except(t => t.Exception.Message.Contains("404")) // suppress not found exception
                .Select(t => (t.Exception?.InnerExceptions?.Count == 1 ? t.Exception?.InnerExceptions[0] : null) ?? t.Exception) // get root cause for simple cases
                .ToArray();
            // With no remaining faults the update counts as a success, one fault is thrown
            // directly, and several are thrown together as an AggregateException.
            return exceptions.Length switch
            {
                0 => new Response(),
                1 => throw exceptions[0],
                _ => throw new AggregateException(exceptions),
            };
        }

        protected override Task<Response> UpdateCore(IEnumerable<Asset> assets) =>
            Update(assets,
                () => _webClient.Asset.Assets.Update(assets),
                (asset) => _webClient.Asset.Assets.Update(asset));

        public Task UpdateAngleAndOrder(IEnumerable<Asset> assets)
        {
            // Empty input returns a completed task without any web call.
            if (assets.IsEmpty())
            {
                return Task.CompletedTask;
            }

            return Update(assets,
                async () =>
                {
                    await _webClient.Asset.Assets.UpdateOrdersAndAngles(assets);
                    // The batch call yields no Response, so a new successful one is made for the
                    // helper to return.
                    return new Response();
                },
                (asset) => _webClient.Asset.Assets.UpdateOrdersAndAngles(new[] { asset }));
        }

        public Task DeleteById(IEnumerable<string> ids)
        {
            // One Delete request per id; the calls run concurrently.
            return Task.WhenAll(ids.Select(id => _webClient.Asset.Assets.Delete(id)));
        }

        public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
        {
            // The assets for these games are loaded first so their ids can be deleted.
            var assets = await GetByGame(gameIds);
            await DeleteById(assets.Select(asset => asset.Id));
        }

        public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
        {
            // The assets for these sessions are loaded first so their ids can be deleted.
            var assets = await GetBySession(sessionIds);
            await DeleteById(assets.Select(asset => asset.Id));
        }

        /// <summary>
        /// The parent id and root type keys are ignored; the id lists of all parents are merged and
        /// deleted.
        /// </summary>
        Task IAssetDataProvider.Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> assetsByParent) => DeleteById(assetsByParent.SelectMany(x => x.Value));

        public Task Undelete(IEnumerable<string> ids)
        {
            // Empty input returns a completed task without any web call.
            if (ids.IsEmpty())
            {
                return Task.CompletedTask;
            }

            return _webClient.Asset.Assets.Restore(ids);
        }
    }
}
