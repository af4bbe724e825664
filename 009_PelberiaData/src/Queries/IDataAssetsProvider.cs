/*
 * Reads assets, either all of them or those for the given ids, or those of the current user's
 * team. Both reads can exclude event history, keep only uploaded assets, and take a cancellation
 * token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Assets;

namespace Pelberia.Data.Queries;

public interface IDataAssetsProvider
{
    Task<IEnumerable<LanvaLix.Assets.Asset>> GetAll(string[] assetIds = null, bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default);

	Task<IEnumerable<LanvaLix.Assets.Asset>> GetByCurrentUserTeam(bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default);
}
