#nullable enable
namespace Pelberia.Asset.UploadService.Client
{
    using global::Pelberia.Asset.UploadService.Models.V3;
    using global::System.Collections.Generic;

    /// <param name="SourceFilename">Source filename including path.</param>
    /// <param name="DestinationRelativePath">Relative destination path within the upload directory.</param>
    public record FileUploadDefinition
    (
        string SourceFilename,
        string DestinationRelativePath
    );
}
