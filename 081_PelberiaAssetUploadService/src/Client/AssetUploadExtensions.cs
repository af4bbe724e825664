using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.UploadService.Client
{
    public static class AssetUploadExtensions
    {
        /// <summary>
        /// Waits for the upload to finish: throws when it failed or was stopped, and when the
        /// token is cancelled first.
        /// </summary>
        public static Task Wait(this IAssetUpload upload, CancellationToken cancellationToken)
            => upload.Completed.WaitAsync(cancellationToken);
    }
}
