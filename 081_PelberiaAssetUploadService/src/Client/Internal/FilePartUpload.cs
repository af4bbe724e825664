using System;

namespace Pelberia.Asset.UploadService.Client.Internal;

/// <summary>
/// Dispose only drops references, so calling it more than once is harmless.
/// </summary>
internal sealed class FilePartUpload : IDisposable
{
    public UploadState State { get; set; }

    /// <summary>
    /// Gets start offset of the part.
    /// </summary>
    public long Offset { get; set; }

    /// <summary>
    /// Gets length of the part.
    /// </summary>
    public long Length { get; set; }

    /// <summary>
    /// Gets a part number.
    /// </summary>
    public int PartNumber { get; set; }

    /// <summary>
    /// Gets unique id assigned to the part.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// Gets pre-signed URL for S3 upload.
    /// </summary>
    public string? PreSignedUrl { get; set; }

    /// <summary>
    /// Gets DateTime after which <see cref="PreSignedUrl"/> is no longer valid and should be refreshed.
    /// </summary>
    public DateTime? PreSignedUrlExpiration { get; set; }

    /// <summary>
    /// Gets a crc32c hash of the part content.
    /// </summary>
    public uint? Crc32C { get; set; }

    /// <summary>
    /// Gets S3 eTag of uploaded part.
    /// </summary>
    public string? ETag { get; set; }

    public bool S3UploadCompleted { get; set; }

    /// <summary>
    /// Gets actual file part content.
    /// </summary>
    public ArraySegment<byte>? Content { get; set; }

    /// <inheritdoc />
    public void Dispose()
    {
        DisposeContent();
    }

    /// <summary>
    /// Disposes part content.
    /// </summary>
    public void DisposeContent()
    {
        // Only the buffer and the link are released; offset, length, checksum and ETag stay so the
        // part can still be described after upload.
        Content = null;
        // Clearing the link together with its expiry means a later upload of this part must obtain
        // a new link.
        PreSignedUrl = null;
        PreSignedUrlExpiration = null;
    }
}
