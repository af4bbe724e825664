/*
 * Provides a fallback upload strategy that skips empty files, ranks all files equally and lets
 * every upload start.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.UploadService.Client.Internal;

/// <inheritdoc />
internal sealed class DefaultUploadStrategy : IUploadStrategy
{
    /// <inheritdoc />
    public bool UploadEmptyFiles => false;

    /// <inheritdoc />
    public int GetPriority(string filename)
    {
        // Every filename gets the same priority, zero.
        return 0;
    }

    /// <inheritdoc />
    public ValueTask<bool> BeforeUploadStart(IFileUpload fileUpload, CancellationToken cancellationToken)
    {
        // Completes synchronously with true, so no upload is ever held back.
        return new ValueTask<bool>(true);
    }
}
