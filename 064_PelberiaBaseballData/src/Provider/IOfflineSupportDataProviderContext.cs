/*
 * Exposes the current offline data mode and its changes, per-root sync and existence checks, batch
 * sync marking, and error retry confirmation.
 */
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IOfflineSupportDataProviderContext
    {
        OfflineDataMode Mode { get; }
        IObservable<OfflineDataMode> ModeChanged { get; }

        bool ShoudSyncToOffline(string aggRootId, AggregateRootType aggRootType);
        bool AggregateRootExists(string aggRootId, AggregateRootType aggRootType);

        Task MarkAsReadyForSync(IReadOnlyDictionary<AggregateRootType, IEnumerable<string>> rootIdsByRootType);
        /// <summary>
        /// The nullable result allows a third answer besides yes and no.
        /// </summary>
        Task<bool?> ConfirmRetry(Exception ex, bool ping, CancellationToken cancellation);
    }
}
