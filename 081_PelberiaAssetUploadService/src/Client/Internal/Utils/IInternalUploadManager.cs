/*
 * Adds one internal call to the upload manager for saving an upload definition.
 */
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client.Internal.Utils
{
    internal interface IInternalUploadManager : IUploadManager
    {
        void SaveUploadDefinition(AssetUploadDefinition definition);
    }
}
