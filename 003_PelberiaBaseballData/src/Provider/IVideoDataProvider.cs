using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Operations;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// The base behavior of the Video Asset Data Provider allows:
/// - retrieving video assets and their local Raw Video Files (when the source is change store)
/// </summary>
public interface IVideoDataProvider
{
    /// <summary>
    /// Retrieves the local raw video files (file paths) for the specified aggregate root.
    /// </summary>
    Task<IReadOnlyDictionary<String, String>> GetLocalRawVideoFiles(String aggRootId, AggregateRootType rootType, CancellationToken cancellation = default);

    /// <summary>
    /// Retrieves the local raw video files for the requested assets.
    /// </summary>
    Task<IReadOnlyDictionary<String, String>> GetLocalRawVideoFiles(IEnumerable<String> assetIds, CancellationToken cancellation = default);

    /// <summary>
    /// Retrieves all video assets for on specified game.
    /// </summary>
    Task<IEnumerable<VideoAsset>> GetVideoAssets(IReadOnlyGame game, CancellationToken cancellation = default);

    /// <summary>
    /// Returns the files that were sent to the encoder
    /// </summary>
    Task<IEnumerable<EncoderFile>> SearchEncoderFiles(UInt32 gameIid, CancellationToken cancellation = default);

    /// <summary>
    /// Returns the files uploaded to the cloud
    /// </summary>
    Task<IEnumerable<UploadFile>> SearchUploadFiles(UInt32 gameIid, CancellationToken cancellation = default);
}
