#nullable enable
namespace Pelberia.Asset.UploadService.Client
{
    using global::Pelberia.Asset.UploadService.Models.V3;
    using global::System.Collections.Generic;

    /// <param name="UploadType">Type of Upload to be performed (Asset/Live)</param>
    /// <param name="UploadId">Optional Upload ID to use (if not set a new one will be generated)</param>
    /// <param name="AssetId">Optional asset ID</param>
    /// <param name="Destination">Optional asset destination</param>
    /// <param name="IsLive">Optional, sets the LiveUpload flag during an asset upload (not used for LiveUpload).</param>
    /// <param name="IsLiveCompleted">Optional, sets the MarkComplete flag at the end of an asset upload (not used for LiveUpload).</param>
    /// <param name="Metadata">Optional metadata which is deployed with the asset upload.</param>
    public record AssetUploadDefinition
    (
        UploadType UploadType,
        string UploadId,
        int? UploadJobId,
        string AssetId,
        string? Destination,
        bool? IsLive,
        bool? IsLiveCompleted,
        IReadOnlyDictionary<string, string>? Metadata,
        IReadOnlyList<FileUploadDefinition> Files,
        IReadOnlyList<DirectoryUploadDefinition> Directories
    );
}
