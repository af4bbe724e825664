/*
 * Declares the asset store. It reads assets by id or by pairs of aggregate-root id and type, and
 * gets upload status for games and practice sessions. It also does batch insert, update,
 * angle-and-order update, delete and undelete. Local exposes a second provider of the same
 * interface.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using LanvaLix.Assets;

namespace Pelberia.Baseball.Data.Provider
{
    using Asset = LanvaLix.Assets.Asset;

    public interface IAssetDataProvider
    {
        IAssetDataProvider Local { get; }

        Task<IEnumerable<Asset>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task<IEnumerable<Asset>> GetByAggRoot(IEnumerable<(string aggRootId, AggregateRootType aggRootType)> aggRoots, CancellationToken cancellation = default);

        /// <summary>
        /// The result nests two string-keyed read-only dictionaries that end in a bool, one per
        /// pair of keys.
        /// </summary>
        Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetGamesAnglesUploadStatus(IEnumerable<string> gameIds, CancellationToken cancellation = default);

        Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, bool>>> GetPracticeSessionAnglesUploadStatus(IEnumerable<string> sessionIds, CancellationToken cancellation = default);

        Task Insert(IEnumerable<Asset> assets);

        Task Update(IEnumerable<Asset> assets);

        Task UpdateAngleAndOrder(IEnumerable<Asset> assets);

        Task DeleteById(IEnumerable<string> ids);

        /// <summary>
        /// cleanChangeStore has no default, so every caller must choose it.
        /// </summary>
        Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore);

        Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore);

        /// <summary>
        /// Groups asset ids under their parent's id and AggregateRootType, so one call covers
        /// several parents of mixed kinds.
        /// </summary>
        Task Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> assetsByParent);

        Task Undelete(IEnumerable<string> ids);
    }
}
