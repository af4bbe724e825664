/*
 * Answers asset queries from the offline permanent store, filtering by the signed-in user, by the
 * user's team or by a list of asset ids. The store is created once from the factory in the
 * constructor and shared by every query. The user context is read at call time, so each query uses
 * whoever is current when it runs. GetAll chooses between the user filter and the id filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Assets;
using LanvaLix.Security;

namespace Pelberia.Data.Local.Queries;

using Asset = LanvaLix.Assets.Asset;

public class LocalAssetsProvider : IDataAssetsProvider
{
    private readonly IUserContext _userContext;
    private readonly IPermanentStore<Asset> _assetsStore;

    public LocalAssetsProvider(IUserContext userContext, IPermanentStoreFactory permanentStoreFactory)
    {
        _userContext = userContext;
        _assetsStore = permanentStoreFactory.CreateAssetStore();
    }

    public Task<IEnumerable<Asset>> GetAll(string[]? assetIds = null, bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
    {
        // Both null and an empty array fall back to the current user's assets, so passing [] gives
        // the same result as passing null rather than an empty list.
        if (assetIds == null || !assetIds.Any())
        {
            return GetByCurrentUser(cancellation);
        }

        return Get(assetIds, cancellation);
    }

    public Task<IEnumerable<Asset>> GetByCurrentUserTeam(bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var queryCriteria = new ExpressionBuilder<Asset>();
        // When there is no current user, or its team id is null or empty, no team condition is
        // added to the criteria.
        var teamId = _userContext.Current?.TeamId;
        if (!string.IsNullOrEmpty(teamId))
        {
            queryCriteria = queryCriteria.When(a => a.Team.Id == teamId);
        }

        return _assetsStore.QueryAsync(queryCriteria.Build(), cancellation);
    }

    private async Task<IEnumerable<Asset>> GetByCurrentUser(CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var queryCriteria = new ExpressionBuilder<Asset>();
        var userId = _userContext.Current?.UserId;

        if (!string.IsNullOrEmpty(userId))
        {
            // When there is no current user, or its user id is null or empty, no user condition is
            // added to the criteria.
            queryCriteria = queryCriteria.When(a => a.User.Id == userId);
        }

        var queryResult = await _assetsStore.QueryAsync(queryCriteria.Build(), cancellation).ConfigureAwait(false);
        return queryResult;
    }

    public async Task<IEnumerable<Asset>> Get(string[] assetIds, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // The id array is captured in the predicate, so an asset matches when its AssetId equals
        // any entry of assetIds.
        var queryCriteria = new ExpressionBuilder<Asset>().When(a => assetIds.Contains(a.AssetId));
        var queryResult = await _assetsStore.QueryAsync(queryCriteria.Build(), cancellation).ConfigureAwait(false);
        // ToList materializes the query result before it is returned.
        return queryResult.ToList();
    }
}
