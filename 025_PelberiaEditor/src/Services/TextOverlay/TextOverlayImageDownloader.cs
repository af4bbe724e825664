/*
 * Makes text overlay images available locally. For each overlay whose shape configuration is an
 * image configuration, the image is looked up in a local image cache; when it is absent, its bytes
 * are fetched from the text overlay data provider and written there. The resulting cache path is
 * stored in the configuration's ImageRuntimePath. Concurrent requests for the same cache path
 * share one download through completion sources that the downloading caller adds and removes. Any
 * download failure is logged and produces a null path instead of an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.TextOverlay;

public class TextOverlayImageDownloader : ITextOverlayImageDownloader
{ 
    #region Private Members
    
    private readonly IStorageLocator _storageLocator;
    private readonly IDataTextOverlaysProvider _dataTextOverlaysProvider;
    private readonly IFileSystemHelper _fileSystemHelper;

    /// <summary>
    /// Per-cachePath pending downloads.
    /// Ensures simultaneous requests for same image don't trigger multiple downloads.
    /// </summary>
    private readonly ConcurrentDictionary<string, TaskCompletionSource<string>> _pendingDownloads =
        new(StringComparer.OrdinalIgnoreCase);
    
    #endregion
    
    
    
    
    #region Constructor
    
    public TextOverlayImageDownloader(
        IStorageLocator storageLocator,
        IDataTextOverlaysProvider dataTextOverlaysProvider,
        IFileSystemHelper fileSystemHelper)
    {
        _storageLocator = storageLocator;
        _dataTextOverlaysProvider = dataTextOverlaysProvider;
        _fileSystemHelper = fileSystemHelper;
    }
    #endregion
    
    
    
    
    #region Public Members
    
    public async Task DownloadImages(List<TextOverlayData> textOverlays, CancellationToken cancellationToken = default)
    {
        // A null list gives no tasks, and null overlays and non-image configurations are dropped.
        // The tasks start only when WhenAll enumerates the query. A failed download returns null,
        // which differs from any existing runtime path and so clears it.
        var downloadImageTasks = textOverlays?
            .Select(o => o?.Data?.ShapeConfiguration)
            .OfType<IImageConfiguration>()
            .Select(async ic =>
            {
                var downloadedImagePath = await DownloadImage(ic.ImagePath, cancellationToken).ConfigureAwait(false);
                if (string.Compare(ic.ImageRuntimePath, downloadedImagePath, StringComparison.InvariantCultureIgnoreCase) != 0) // dont raise PropertyChanged event if no changes are happen
                    ic.ImageRuntimePath = downloadedImagePath;
            });
        
        // Waiting on the cancellation as well, so that a cancelled call returns
        // even when the downloads themselves have not finished yet.
        var tcs = new TaskCompletionSource<bool>();
        await using var t = cancellationToken.Register(() => tcs.TrySetResult(true));
        // Returns as soon as either every download finishes or the token fires. Downloads still
        // running after cancellation are left to complete on their own.
        await Task.WhenAny(Task.WhenAll(downloadImageTasks ?? Enumerable.Empty<Task>()), tcs.Task);
        
        // Throws OperationCanceledException whenever the token was cancelled, even if every
        // download had already finished.
        cancellationToken.ThrowIfCancellationRequested();
    }
    #endregion
    
    
    
    #region Private Methods
    
    private async Task<string> DownloadImage(string imagePath, CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(imagePath))
            return imagePath;

        try
        {
            imagePath = IOHelper.NormalizePath(imagePath);
            // Only the file name is kept, so any two image paths with the same file name share one
            // cache file. For example, a path ending in logo.png maps to logo.png inside the image
            // cache.
            var cachePath = Path.Combine(_storageLocator.ImageCache, Path.GetFileName(imagePath));

            // The loop runs again when another caller's entry is removed between the failed add
            // and the lookup. The next pass then either finds the cached file or makes this caller
            // the downloader.
            while (true)
            {
                if (_fileSystemHelper.FileExists(cachePath))
                    return cachePath;

                TaskCompletionSource<string> tcs = 
                    new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

                // Whichever caller adds the entry performs the download. The finally block removes
                // the entry, so later callers check for the file again instead of waiting on a
                // finished source.
                if (_pendingDownloads.TryAdd(cachePath, tcs))
                {
                    try
                    {
                        string downloadedPath = await DownloadAndCacheAsync(imagePath, cachePath, cancellationToken).ConfigureAwait(false);
                        tcs.SetResult(downloadedPath);
                        return downloadedPath;
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                        throw;
                    }
                    finally
                    {
                        _pendingDownloads.TryRemove(cachePath, out TaskCompletionSource<string> tcs_);
                    }
                }
                else
                {
                    // another thread is downloading this image, wait on that & try again
                    if (_pendingDownloads.TryGetValue(cachePath, out var otherTcs))
                        return await otherTcs.Task.WaitAsync(cancellationToken).ConfigureAwait(false);
                }
            }
        }
        catch (Exception ex)
        {
            // This caller's own download failure, a failure of another caller's download it waited
            // on, and cancellation of that wait all end here and make the result null.
            Log.Warning(ex, "Failed to download text overlay image");
        }

        return null;
    }

    private async Task<string> DownloadAndCacheAsync(string imagePath, string cachePath, CancellationToken cancellationToken)
    {
        if (_fileSystemHelper.FileExists(cachePath))
            return cachePath;

        // The provider is asked for the image by its file name without extension, for example logo
        // for logo.png.
        var registerSerialName = Path.GetFileNameWithoutExtension(imagePath);
        var fileBytes = await _dataTextOverlaysProvider
            .GetImage(registerSerialName, cancellationToken)
            .ConfigureAwait(false);

        _fileSystemHelper.DirectoryEnsureExists(_storageLocator.ImageCache);
        await _fileSystemHelper.WriteAllBytesAsync(cachePath, fileBytes).ConfigureAwait(false);

        return cachePath;
    }
    #endregion
}
