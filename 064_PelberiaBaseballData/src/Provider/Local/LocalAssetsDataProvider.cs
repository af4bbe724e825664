/*
 * Keeps Asset records in the local permanent store and answers lookups by id, by parent game or
 * practice session, and per-angle upload status for those parents. Writes treat AssetId as unique
 * within a batch. Prepare rejects a batch that repeats an AssetId, then DeleteByAssetId clears
 * stored rows sharing those AssetIds before the batch is passed to _store.Refresh. DeleteById also
 * removes rows by AssetId, so every stored row sharing an AssetId with a targeted row goes with
 * it.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local
{
    using Asset = LanvaLix.Assets.Asset;

    internal sealed class LocalAssetsDataProvider : LocalAggRootChildDataProvider<Asset>, IAssetDataProvider
    {
        internal LocalAssetsDataProvider(
            IPermanentStore<Asset> store,
            IChangesStore<Asset> changeStore,
            IdFactory idFactory) : base(store, changeStore, idFactory)
        {
        }

        /// <summary>
        /// The local side of the provider is the provider itself.
        /// </summary>
        IAssetDataProvider IAssetDataProvider.Local => this;

        public async Task<IEnumerable<Asset>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            // A null id list returns every stored asset rather than none.
            var result = ids == null ?
                await base.Get(cancellation) :
                await base.Get(a => ids.Contains(a.Id), cancellation);
            return result.ToArray();
        }

        public async Task<IEnumerable<Asset>> GetByAggRoot(IEnumerable<(string aggRootId, AggregateRootType aggRootType)> aggRoots, CancellationToken cancellation = default)
        {
            // Only Game and PracticeSession parents are used; tuples of any other
            // AggregateRootType are dropped. A null list leaves both id arrays empty, so nothing
            // matches.
            var gameIds = (aggRoots ?? Enumerable.Empty<(string id, AggregateRootType type)>())
                .Where(x => x.aggRootType == AggregateRootType.Game).Select(x => x.aggRootId).ToArray();
            var sessionIds = (aggRoots ?? Enumerable.Empty<(string id, AggregateRootType type)>())
                .Where(x => x.aggRootType == AggregateRootType.PracticeSession).Select(x => x.aggRootId).ToArray();
            var assets = await Get(
                a => (a.Game != null || a.PracticeSession != null) &&
                     ((a.Game != null && gameIds.Contains(a.Game.Id)) ||
                      (a.PracticeSession != null && sessionIds.Contains(a.PracticeSession.Id))),
                cancellation);
            return assets.ToArray();
        }

        public async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetGamesAnglesUploadStatus(
            IEnumerable<string> gameIds,
            CancellationToken cancellation = default)
        {
            // The null test inside the query below means a null list matches every game, if it
            // gets past this guard.
            if (gameIds.IsEmpty()) return new Dictionary<string, IReadOnlyDictionary<string, bool>>();
            cancellation.ThrowIfCancellationRequested();

            var assets = await _store.QueryAsync(a => a.Angle != null && a.Game != null && (gameIds == null || gameIds.Contains(a.Game.Id)), cancellation);
            // Outer key is the game id; inner key is the angle id, true only when every asset of
            // that angle is Uploaded. Example: angle A with one uploaded and one pending asset
            // maps to false. Sorting by AngleIndex first makes angles enter each inner dictionary
            // in the order of their lowest AngleIndex.
            var result = assets
                        .GroupBy(a => a.Game.Id)
                        .ToDictionary(
                            g => g.Key,
                            g => (IReadOnlyDictionary<string, bool>)g
                                .OrderBy(a => a.AngleIndex)
                                .GroupBy(a => a.Angle.Id)
                                .ToDictionary(
                                    gg => gg.First().Angle.Id,
                                    gg => gg.All(aa => aa.Uploaded)));
            return result;
        }

        public async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetPracticeSessionAnglesUploadStatus(
            IEnumerable<string> sessionIds,
            CancellationToken cancellation = default)
        {
            // Same rules as the game version, keyed by practice session id instead.
            if (sessionIds.IsEmpty()) return new Dictionary<string, IReadOnlyDictionary<string, bool>>();
            cancellation.ThrowIfCancellationRequested();

            var assets = await _store.QueryAsync(a => a.Angle != null && a.PracticeSession != null && (sessionIds == null || sessionIds.Contains(a.PracticeSession.Id)), cancellation);
            var result = assets
                        .GroupBy(a => a.PracticeSession.Id)
                        .ToDictionary(
                            g => g.Key,
                            g => (IReadOnlyDictionary<string, bool>)g
                                .OrderBy(a => a.AngleIndex)
                                .GroupBy(a => a.Angle.Id)
                                .ToDictionary(
                                    gg => gg.First().Angle.Id,
                                    gg => gg.All(aa => aa.Uploaded)));
            return result;
        }

        protected override void Prepare(IEnumerable<Asset> assets)
        {
            // Runs before base.Prepare, so a batch repeating an AssetId throws ArgumentException
            // and nothing is prepared or written.
            if (assets.GroupBy(a => a.AssetId).Any(g => g.Count() > 1))
            {
                throw new ArgumentException("Cannot create multiple assets with same AssetId.");
            }
            base.Prepare(assets);
        }

        public override async Task Insert(IEnumerable<Asset> assets)
        {
            if (assets.IsEmpty()) return;
            Prepare(assets);
            // Stored rows with the same AssetIds are removed first, so an inserted asset replaces
            // older rows for that AssetId instead of sitting beside them.
            await DeleteByAssetId(assets.Select(a => a.AssetId).ToArray());
            _store.Refresh(assets);
        }

        public override async Task Update(IEnumerable<Asset> assets)
        {
            if (assets.IsEmpty()) return;
            Prepare(assets);
            // Rows whose Id is in the incoming batch are kept. Example: stored rows id1 and id2
            // share AssetId a; updating id1 removes id2 and keeps id1.
            await DeleteByAssetId(assets.Select(a => a.AssetId).ToArray(), assets.Select(a => a.Id).ToArray());
            _store.Refresh(assets);
        }

        public Task UpdateAngleAndOrder(IEnumerable<Asset> assets)
        {
            if (assets.IsEmpty()) return Task.CompletedTask;
            // Assets are updated one after another on a thread-pool task; only Angle, AngleIndex
            // and Order are set, on rows matching either the Id or the AssetId.
            return Task.Run(() =>
            {
                foreach (var asset in assets)
                {
                    _store.Update(
                        dbAsset => new Asset
                        {
                            Angle = asset.Angle,
                            AngleIndex = asset.AngleIndex,
                            Order = asset.Order
                        },
                        dbAsset => dbAsset.Id == asset.Id || dbAsset.AssetId == asset.AssetId);
                }
            });
        }

        /// <summary>
        /// Calling this through the interface always throws InvalidOperationException.
        /// </summary>
        Task IAssetDataProvider.Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> assetsByParent)
            => throw new InvalidOperationException();

        public override async Task DeleteById(IEnumerable<string> ids)
        {
            if (ids.IsEmpty()) return;
            // The ids are first turned into their AssetIds, so removing one row also removes every
            // other stored row sharing its AssetId.
            var assets = await _store.QueryAsync(a => ids.Contains(a.Id));
            if (assets.IsEmpty()) return;
            await DeleteByAssetId(assets.Select(a => a.AssetId).ToArray());
        }

        /// <summary>
        /// Both the deferred query and the predicate use the same game filter; DeleteByParent
        /// receives the two of them.
        /// </summary>
        public Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
            => DeleteByParent(gameIds, cleanChangeStore, () => _store.QueryAsync(a => a.Game != null && gameIds.Contains(a.Game.Id)), a => a.Game != null && gameIds.Contains(a.Game.Id));
        public Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
            => DeleteByParent(sessionIds, cleanChangeStore, () => _store.QueryAsync(a => a.PracticeSession != null && sessionIds.Contains(a.PracticeSession.Id)), a => a.PracticeSession != null && sessionIds.Contains(a.PracticeSession.Id));

        private async Task DeleteByAssetId(IEnumerable<string> assetIds, IEnumerable<string> exceptIds = null)
        {
            var assets = await _store.QueryAsync(a => assetIds.Contains(a.AssetId));
            // A null exceptIds excludes nothing, so every row with a matching AssetId is removed.
            var assetIdsToRemove = assets.Select(a => a.Id).Except(exceptIds ?? Enumerable.Empty<string>()).ToArray();
            _store.Remove(assetIdsToRemove);
        }
    }
}
