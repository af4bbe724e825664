/*
 * Declares storage for file download entries: reading all of them or by asset ids, entity or
 * status, saving in batches, and deleting by id or by aggregate root.
 */
using Pelberia.Baseball.Model;
using LanvaLix.Local;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IFileDownloadDataProvider
    {
        Task<IEnumerable<FileDownloadEntry>> GetAll(CancellationToken cancellation = default);
        Task<IEnumerable<FileDownloadEntry>> GetVideoDownloads(IEnumerable<string> assetIds);
        Task<IEnumerable<FileDownloadEntry>> GetByEntity(string entityId);
        /// <summary>
        /// Statuses are plain ints passed as params, so callers may give several.
        /// </summary>
        Task<IEnumerable<FileDownloadEntry>> GetByDownloadStatus(params int[] statuses);
        Task Save(IEnumerable<FileDownloadEntry> downloads);
        Task Delete(IEnumerable<string> downloadIds);
        Task DeleteByRoot(string aggRootId, AggregateRootType rootType);

    }
}
