using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.UploadService.Client.Internal;

namespace Pelberia.Asset.UploadService.Client
{
    /// <summary>
    /// This package uses robust background processor for dealing with file uploads to the service.<br/>
    /// This class manages ongoing uploads.
    /// </summary>
    public interface IUploadManager
    {
        /// <summary>
        /// Creates a new upload
        /// </summary>
        /// <param name="configuration">
        /// An object that contains user preffered <see cref="UploadConfiguration"/>.
        /// </param>
        /// <returns>
        /// An <see cref="IAssetUpload"/> object.
        /// </returns>
        Task<IAssetUpload> Create(UploadConfiguration configuration, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Adds an existing <see cref="AssetUploadDefinition"/> to <see cref="IUploadManager"/> . You can call this method multiple times to add multiple uploads.
        /// </summary>
        /// <param name="definition">
        /// A definition returned by AMS GetUpload API.
        /// </param>
        /// <param name="restore">Whether to continue the previous session. True if upload is in progress else False.</param>
        /// <returns>
        /// An <see cref="IAssetUpload"/> object.
        /// </returns>
        IAssetUpload Add(AssetUploadDefinition definition, bool restore);

        /// <summary>
        /// For streaming for Hls
        /// </summary>
        Task<IAssetUpload> CreateHlsUpload(string assetId, string hlsPath, bool isLive = false, IReadOnlyDictionary<string, string> metadata = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get all uploads in current session
        /// </summary>
        List<IAssetUpload> GetUploads();

        /// <summary>
        /// Get all uploads in current session
        /// </summary>
        List<IAssetUpload> GetUploads(System.Func<AssetUploadDefinition, bool> filter);

        /// <summary>
        /// Gets the current <see cref="UploadManagerOptions"/>
        /// </summary>
        UploadManagerOptions Options { get; }

    }
}
