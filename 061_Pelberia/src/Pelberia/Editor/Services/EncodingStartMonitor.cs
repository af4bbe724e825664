/*
 * Waits until a video capture for an asset has visibly started writing segment files under its
 * permanent local storage folder. Monitor resolves a completion source from three places: the
 * cancellation token, a created or changed ".ts" file whose name ends in "001.ts", or a ten-second
 * timer that starts when any other ".ts" file appears. Each path completes with true, so the
 * result marks that waiting has ended, not that a segment was found.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Serilog;

using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.SourceManager.VMS.Services.Interfaces;


namespace Pelberia.Editor.Services;


public class EncodingStartMonitor : IEncodingStartMonitor
{
    private readonly ILocalStoragePathBuilderFactory _localStoragePathBuilderFactory;
    private readonly IFileSystemWatcherFactory _fileSystemWatcherFactory;

    public EncodingStartMonitor(ILocalStoragePathBuilderFactory localStoragePathBuilderFactory, IFileSystemWatcherFactory fileSystemWatcherFactory)
    {
        _localStoragePathBuilderFactory = localStoragePathBuilderFactory ?? throw new ArgumentNullException(nameof(localStoragePathBuilderFactory));
        _fileSystemWatcherFactory = fileSystemWatcherFactory ?? throw new ArgumentNullException(nameof(fileSystemWatcherFactory));
    }

    public async Task<bool> Monitor(string assetId, CancellationToken ct = default)
    {
        // The capture writes to the permanent store, under the asset's hls folder.
        var builder = _localStoragePathBuilderFactory.Create(permanent: true);

        var outputMediaFolder = builder.GetPath(assetId);

        // Ensure the directory exists
        if (!System.IO.Directory.Exists(outputMediaFolder))
        {
            // The folder is created up front so the watcher is handed a path that exists before
            // any segment is written.
            System.IO.Directory.CreateDirectory(outputMediaFolder);
        }

        bool res = false;
        var tcs = new TaskCompletionSource<bool>();
        // Cancellation completes the wait with true instead of a cancelled task, so callers cannot
        // tell it apart from success.
        using var cancellationRegistration = ct.Register(() => tcs.TrySetResult(true));
        using var fileWatcher = _fileSystemWatcherFactory.Create(outputMediaFolder, "*.ts", TimeSpan.FromSeconds(0.5), includeSubDir: true);
        // Created and Changed both route to one handler, so a single file can raise it twice; the
        // IsCompleted checks and TrySetResult make repeats harmless.
        fileWatcher.Created += filename => HandleFile(filename);
        fileWatcher.Changed += filename => HandleFile(filename);
        // Both using declarations keep the registration and the watcher alive until this await
        // finishes, and they are disposed as Monitor returns.
        res = await tcs.Task;
        return res;

        // a nested async function to handle file events
        async Task HandleFile(string filename)
        {
            if (tcs.Task.IsCompleted)
            {
                return;
            }

            // An ordinal suffix match, so "seg001.ts" and also "seg1001.ts" complete the wait,
            // while "seg002.ts" only starts the timer.
            if (filename.EndsWith("001.ts", StringComparison.Ordinal))
            {
                tcs.TrySetResult(true);
                Log.Information("Segment '...001.ts' has been found");
            }
            else
            {
                // Wait 10 secs just in case no events triggered
                await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(10), ct);

                if (tcs.Task.IsCompleted)
                {
                    return;
                }
                tcs.TrySetResult(true);
                Log.Warning("Segment '...001.ts' has not been found");
            }
        }
    }

}
