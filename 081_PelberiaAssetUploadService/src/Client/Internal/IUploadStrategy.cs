/*
 * Ranks files by name, says whether empty files are sent, and gives each file an async go-ahead
 * before its upload begins.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client.Internal
{
    internal interface IUploadStrategy
    {
        bool UploadEmptyFiles { get; }

        int GetPriority(string filename);

        ValueTask<bool> BeforeUploadStart(IFileUpload fileUpload, CancellationToken cancellationToken);
    }
}
