/*
 * Declares storage for offline state in two layers: an app-level entry fetched by user id and
 * written through one create-or-update call, and per-entity entries listed, filtered by entity
 * type and ids, and created or updated in batches.
 */
using Pelberia.Baseball.Model;
using LanvaLix.Local;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IOfflineStateDataProvider
    {
        Task<AppOfflineStateEntry> GetAppState(string userId, CancellationToken cancellation = default);
        Task CreateOrUpdate(AppOfflineStateEntry entity);

        Task<IEnumerable<OfflineStateEntry>> GetAll(CancellationToken cancellation = default);
        Task<IEnumerable<OfflineStateEntry>> GetByType(OfflineStateEntityType entityType, CancellationToken cancellation = default);
        Task<IEnumerable<OfflineStateEntry>> Get(OfflineStateEntityType entityType, IEnumerable<string> entityIds, CancellationToken cancellation = default);

        Task Create(IEnumerable<OfflineStateEntry> entities);
        Task Update(IEnumerable<OfflineStateEntry> entities);
        /// <summary>
        /// Takes one id string together with the entity type, unlike the batch create and update.
        /// </summary>
        Task Delete(string entityIds, OfflineStateEntityType entityType);
    }
}
