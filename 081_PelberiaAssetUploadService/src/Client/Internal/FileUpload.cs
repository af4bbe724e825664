using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Crc32C;
using Microsoft.Extensions.Logging;
using Pelberia.Asset.UploadService.Client.Internal.Utils;
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client.Internal;

/// <summary>
/// One file of an asset upload. Each TryAdvance does one step: start the file on the service (or
/// take up the server's record of it when restoring), send one part to storage, or complete the
/// file. Parts of one file may be sent by several callers at once.
/// </summary>
internal sealed class FileUpload : IFileUpload, IDisposable
{
    private const long Megabyte = 1024 * 1024;
    private static long _nextSequence;

    private readonly IUploadStrategy _uploadStrategy;
    private readonly IUploadService _uploadService;
    private readonly IAmazonS3Service _s3;
    private readonly ILogger _logger;
    private readonly SlimLock _stepLock = new SlimLock(false);
    private readonly object _partsLock = new object();
    private List<FilePartUpload> _parts = new List<FilePartUpload>();
    private bool _multipart;
    private long _uploadedBytes;
    private bool _disposed;

    public FileUpload(
        string sourceFilename,
        string destinationRelativePath,
        int priority,
        DirectoryUploadDefinition? directory,
        FileUpload? previousUpload,
        IInternalAssetUpload upload,
        IUploadStrategy uploadStrategy,
        IUploadService uploadService,
        IAmazonS3Service s3,
        ILogger logger)
    {
        SourceFilename = sourceFilename;
        DestinationRelativePath = destinationRelativePath;
        Priority = priority;
        Directory = directory;
        PreviousFileUpload = previousUpload;
        AssetUpload = upload;
        _uploadStrategy = uploadStrategy;
        _uploadService = uploadService;
        _s3 = s3;
        _logger = logger;
        Sequence = Interlocked.Increment(ref _nextSequence);
    }

    public string SourceFilename { get; }
    public string DestinationRelativePath { get; }
    public int Priority { get; }

    /// <summary>Order of creation, which keeps files of equal priority apart in the queue.</summary>
    public long Sequence { get; }

    public DirectoryUploadDefinition? Directory { get; }
    public IFileUpload? PreviousFileUpload { get; }
    public UploadFile? RestoredUploadFile { get; set; }
    public UploadState State { get; private set; } = UploadState.Queued;
    public long Length { get; private set; }
    public IInternalAssetUpload AssetUpload { get; }
    public IReadOnlyList<string>? DependsOn { get; set; }
    public DateTime? FileContentLockDateTime { get; private set; }
    public bool IsFileContentLocked => FileContentLockDateTime != null;
    public string? UploadFileId { get; private set; }
    public long RestoredUploadBytes { get; private set; }
    public long UploadedBytes => Interlocked.Read(ref _uploadedBytes);

    /// <summary>
    /// Measures the file again while its content is not locked, adding the change to the upload's
    /// total.
    /// </summary>
    public void TryUpdateLength()
    {
        if (IsFileContentLocked)
            return;

        var info = new FileInfo(SourceFilename);
        var length = info.Exists ? info.Length : 0;
        var change = length - Length;
        Length = length;

        if (change != 0)
            AssetUpload.AddTotalBytes(change);
    }

    public ValueTask<bool> TryReadFile(CancellationToken cancellationToken)
    {
        try
        {
            using var stream = OpenRead();
            return new ValueTask<bool>(stream.CanRead);
        }
        catch (IOException)
        {
            return new ValueTask<bool>(false);
        }
        catch (UnauthorizedAccessException)
        {
            return new ValueTask<bool>(false);
        }
    }

    public async Task<bool> TryAdvance(bool restoreOnly, CancellationToken cancellationToken)
    {
        if (_disposed)
            return false;

        if (State == UploadState.Queued)
            return await TryStart(restoreOnly, cancellationToken);

        if (State != UploadState.InProgress)
            return false;

        FilePartUpload? part;
        lock (_partsLock)
        {
            part = _parts.FirstOrDefault(p => p.State == UploadState.Queued);
            if (part != null)
                part.State = UploadState.InProgress;
        }

        if (part != null)
        {
            try
            {
                await UploadPart(part, cancellationToken);
            }
            catch
            {
                // The part goes back to the queue, so a later step sends it again.
                part.State = UploadState.Queued;
                throw;
            }

            return true;
        }

        lock (_partsLock)
        {
            if (_parts.Any(p => p.State != UploadState.Finished))
                return false;
        }

        return await TryComplete(cancellationToken);
    }

    private async Task<bool> TryStart(bool restoreOnly, CancellationToken cancellationToken)
    {
        if (!_stepLock.TryLock())
            return false;

        try
        {
            if (State != UploadState.Queued)
                return false;

            if (DependsOn != null && !AssetUpload.CheckDependencies(DependsOn))
                return false;

            if (restoreOnly && RestoredUploadFile == null)
                return false;

            if (RestoredUploadFile == null && Length == 0 && !_uploadStrategy.UploadEmptyFiles)
            {
                // A live file may still be written; any other empty file has nothing to send.
                if (Directory?.IsLive == true)
                    return false;

                Finish();
                return true;
            }

            if (!await _uploadStrategy.BeforeUploadStart(this, cancellationToken))
                return false;

            TryUpdateLength();
            FileContentLockDateTime = DateTime.UtcNow;

            if (RestoredUploadFile != null && Restore(RestoredUploadFile))
                return true;

            await CreateFile(cancellationToken);

            State = UploadState.InProgress;
            AssetUpload.OnFileUploadStarted(this);
            return true;
        }
        finally
        {
            _stepLock.Unlock();
        }
    }

    /// <summary>
    /// Takes up the server's record of this file. Returns true when nothing is left to start: the
    /// file was finished before, or its parts go on from where they stopped.
    /// </summary>
    private bool Restore(UploadFile file)
    {
        if (file.Status == UploadStatus.Finished)
        {
            UploadFileId = file.Id;
            RestoredUploadBytes = file.Length;
            AssetUpload.AddUploadedBytes(file.Length, restored: true);
            Finish();
            return true;
        }

        if (!file.Multipart || file.S3PartSize is not > 0 || file.Length != Length)
            return false;

        UploadFileId = file.Id;
        _multipart = true;
        var done = (file.Parts ?? new List<UploadFilePart>())
            .Where(p => p.Status == UploadStatus.Finished)
            .Select(p => p.Offset)
            .ToHashSet();
        _parts = SplitParts(file.S3PartSize.Value);

        foreach (var part in _parts.Where(p => done.Contains(p.Offset)))
        {
            part.State = UploadState.Finished;
            RestoredUploadBytes += part.Length;
        }

        if (RestoredUploadBytes > 0)
            AssetUpload.AddUploadedBytes(RestoredUploadBytes, restored: true);

        State = UploadState.InProgress;
        AssetUpload.OnFileUploadStarted(this);
        return true;
    }

    private async Task CreateFile(CancellationToken cancellationToken)
    {
        var partSize = AssetUpload.Options.MultipartChunkSizeMb * Megabyte;
        _multipart = partSize > 0 && Length > AssetUpload.Options.MultipartThresholdMb * Megabyte;

        var response = await _uploadService.CreateUploadFile(
            AssetUpload.Id,
            new CreateUploadFileRequest
            {
                RelativeFilePath = DestinationRelativePath,
                Length = Length,
                IsLive = Directory?.IsLive ?? false,
                Multipart = _multipart,
                PartSize = _multipart ? partSize : null,
            },
            cancellationToken);

        UploadFileId = response.Id;
        _logger.LogDebug("Upload {UploadId}/{UploadFileId}: '{SourceFilename}' created, multipart={Multipart}",
            AssetUpload.Id, UploadFileId, SourceFilename, _multipart);

        if (_multipart)
        {
            _parts = SplitParts(partSize);
        }
        else
        {
            _parts = new List<FilePartUpload>
            {
                new FilePartUpload { Offset = 0, Length = Length, PartNumber = 1, PreSignedUrl = response.PreSignedUrl }
            };
        }
    }

    private List<FilePartUpload> SplitParts(long partSize)
    {
        var parts = new List<FilePartUpload>();
        for (long offset = 0, number = 1; offset < Length; offset += partSize, number++)
        {
            parts.Add(new FilePartUpload
            {
                Offset = offset,
                Length = Math.Min(partSize, Length - offset),
                PartNumber = (int)number,
            });
        }

        return parts;
    }

    private async Task UploadPart(FilePartUpload part, CancellationToken cancellationToken)
    {
        var bytes = new byte[part.Length];
        using (var stream = OpenRead())
        {
            stream.Seek(part.Offset, SeekOrigin.Begin);
            var read = 0;
            while (read < bytes.Length)
            {
                var n = await stream.ReadAsync(bytes.AsMemory(read), cancellationToken);
                if (n == 0)
                    throw new UploadFailedException($"File '{SourceFilename}' is shorter than when its upload started");
                read += n;
            }
        }

        part.Content = new ArraySegment<byte>(bytes);
        part.Crc32C = Crc32CAlgorithm.Compute(bytes);

        var url = part.PreSignedUrl;
        if (_multipart)
        {
            var created = await _uploadService.CreateUploadPart(
                AssetUpload.Id,
                UploadFileId!,
                new CreateUploadFilePartRequest { Offset = part.Offset, Length = part.Length, Crc = part.Crc32C.Value },
                cancellationToken);
            part.Id = created.Id;
            url = created.PreSignedUrl;
        }

        var response = await _s3.PutObjectAsync(url!, part.Content.Value, part.Crc32C.Value, cancellationToken);
        part.ETag = response.ETag;
        part.S3UploadCompleted = true;

        if (_multipart)
        {
            await _uploadService.CompleteUploadPart(
                AssetUpload.Id,
                UploadFileId!,
                part.Id!,
                new CompleteUploadFilePartRequest { S3PartEtag = response.ETag },
                cancellationToken);
            part.DisposeContent();
        }
        else
        {
            part.Content = null;
        }

        part.State = UploadState.Finished;
        Interlocked.Add(ref _uploadedBytes, part.Length);
        AssetUpload.AddUploadedBytes(part.Length, restored: false);
        AssetUpload.OnFileUploadProgressChanged(this);
    }

    private async Task<bool> TryComplete(CancellationToken cancellationToken)
    {
        if (!_stepLock.TryLock())
            return false;

        try
        {
            if (State != UploadState.InProgress)
                return false;

            var crc = 0u;
            var buffer = new byte[Megabyte];
            using (var stream = OpenRead())
            {
                int n;
                while ((n = await stream.ReadAsync(buffer, cancellationToken)) > 0)
                    crc = Crc32CAlgorithm.Append(crc, buffer, 0, n);
            }

            await _uploadService.CompleteUploadFile(
                AssetUpload.Id,
                UploadFileId!,
                new CompleteUploadFileRequest { Crc = crc },
                cancellationToken);

            Finish();
            return true;
        }
        finally
        {
            _stepLock.Unlock();
        }
    }

    private void Finish()
    {
        State = UploadState.Finished;
        AssetUpload.OnFileUploadCompleted(this);
    }

    private FileStream OpenRead()
        => new FileStream(SourceFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);

    public void Dispose()
    {
        _disposed = true;
        lock (_partsLock)
        {
            _parts.ForEach(p => p.Dispose());
        }
    }
}

/// <summary>
/// Orders the file queue so that the file tried first is last: higher priority later, and among
/// equal priorities the file added first later. No two files compare equal.
/// </summary>
internal sealed class FileUploadPriorityComparer : IComparer<FileUpload>
{
    public static readonly FileUploadPriorityComparer Default = new FileUploadPriorityComparer();

    public int Compare(FileUpload? x, FileUpload? y)
    {
        if (ReferenceEquals(x, y))
            return 0;
        if (x is null)
            return -1;
        if (y is null)
            return 1;

        var byPriority = x.Priority.CompareTo(y.Priority);
        return byPriority != 0 ? byPriority : y.Sequence.CompareTo(x.Sequence);
    }
}
