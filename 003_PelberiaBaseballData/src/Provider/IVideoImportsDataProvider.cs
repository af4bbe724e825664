/*
 * Declares storage for video imports, which are addressed by asset id. Queries cover archive
 * state, aggregate root, encode or upload status codes, a window of last status updates, and
 * upload job marking. Writes cover saving, archiving, deleting and progress updates. Most update
 * methods take a dictionary from asset id to the new value, so one call can change many imports.
 * Statuses are plain Int32 codes.
 */
using Pelberia.Baseball.Model;
using LanvaLix;
using LanvaLix.Local;

namespace Pelberia.Baseball.Data.Provider;

public interface IVideoImportsDataProvider
{
    Task<IEnumerable<VideoImport>> GetAll(Boolean? archived = null, CancellationToken cancellation = default);

    Task<VideoImport> GetById(String assetId, CancellationToken cancellation = default);

    Task<IEnumerable<VideoImport>> Get(IEnumerable<String> assetIds, CancellationToken cancellation = default);

    Task<IEnumerable<VideoImport>> GetByAggRoot(String aggRootId, AggregateRootType rootType, CancellationToken cancellation = default);

    Task<IEnumerable<VideoImport>> GetByEncodeStatus(IReadOnlyCollection<Int32> statuses, CancellationToken cancellation = default);

    Task<IEnumerable<VideoImport>> GetByUploadStatus(IReadOnlyCollection<Int32> statuses, CancellationToken cancellation = default);

    /// <summary>
    /// Takes arrays for both status lists, while the single-status queries take read-only
    /// collections.
    /// </summary>
    Task<IEnumerable<VideoImport>> GetByEncodeAndUploadStatus(Int32[] encodeStatuses, Int32[] uploadStatuses, CancellationToken cancellation = default);

    Task<IEnumerable<VideoImport>> GetByLastStatusUpdate(DateTime start, DateTime end, CancellationToken cancellation = default);

    /// <summary>
    /// Every filter is optional and defaults to null.
    /// </summary>
    Task<IEnumerable<VideoImport>> GetWithoutUploadJob(Boolean? markedForUploadJob = null, IEnumerable<String> entityIds = null, IReadOnlyCollection<Int32> uploadStatuses = null, CancellationToken cancellation = default);

    Task<IEnumerable<VideoImport>> GetPendingUpdates(CancellationToken cancellation = default);

    Task Save(IEnumerable<VideoImport> imports);
    
    Task Archive(IEnumerable<String> assetIds);

    Task MarkForUploadJob(IReadOnlyDictionary<String, Boolean> valuesByAssetId);

    Task SetUploadJobs(IReadOnlyDictionary<String, UInt32> uploadJobIdsByAssetId);
    
    Task Delete(IEnumerable<String> assetIds);
    
    Task UpdateEncodeProgress(IReadOnlyDictionary<String, Single> progressByAssetId);

    Task UpdateUploadProgress(IReadOnlyDictionary<String, Single> progressByAssetId);

    /// <summary>
    /// Each asset id maps to a tuple of an angle reference, an order and a detail value, which are
    /// written together.
    /// </summary>
    Task UpdateAngleAndOrder(IReadOnlyDictionary<String, (BasicMonikerRef angle, Int32 order, Int32 detail)> data);

    /// <summary>
    /// Unlike Delete, returns a collection of video imports. The keepNotUploaded flag must be
    /// passed explicitly.
    /// </summary>
    Task<IEnumerable<VideoImport>> DeleteByRoot(String aggRootId, AggregateRootType rootType, Boolean keepNotUploaded);
}
