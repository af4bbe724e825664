using System;

namespace Pelberia.Asset.UploadService.Client.Internal;

/// <summary>
/// An error after which the upload cannot go on; it moves the upload to Failed.
/// </summary>
internal sealed class UploadFailedException : Exception
{
    public UploadFailedException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
