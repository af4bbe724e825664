#nullable enable
namespace Pelberia.Asset.UploadService.Client
{
    using global::Pelberia.Asset.UploadService.Models.V3;
    using global::System.Collections.Generic;
    using global::System.IO;

    /// <param name="SourcePath">
    /// Source directory to be uploaded.
    /// </param>
    /// <param name="SearchPattern">
    /// Search pattern which determines which files are uploaded. Uses standard globbing matches.
    /// </param>
    /// <param name="DestinationRelativePath">Destination relative path within the upload. If null, all files will be uploaded at the root of the upload directory.</param>
    public record DirectoryUploadDefinition
    (
        string SourcePath,
        string SearchPattern,
        SearchOption SearchOption,
        string? DestinationRelativePath,
        bool IsLive
    );
}
