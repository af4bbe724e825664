/*
 * Runs a content export from start to finish: it readies the media, hands the work to a generator
 * chosen by the options type, and tracks progress on the taskbar. ExportContent is the entry
 * point. It first schedules sync jobs for the items or downloads them, then sends the run to the
 * edit-file, folder or CSV path. Every in-flight run is kept in ExportJobs, and the taskbar shows
 * the mean percentage of those jobs, recomputed on the UI scheduler. A cancelled run deletes its
 * output folder and cancels sync jobs that are not yet Done. The token registration can do this
 * even while preparation is still running.
 */
using DynamicData;
using ReactiveUI;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Content.Export;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Services.Content.Export;

public class ContentExportService : IContentExportService
{
    private readonly ILocalStoragePathBuilderFactory _assetLocator;
    private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
    private readonly ISyncJobsRegistry _syncJobsRegistry;
    private readonly IScopeAccessProvider _scopeAccessProvider;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly ContentDownloader _downloader;
    private readonly IMediaFileAnalyzer _mediaFileAnalyzer;
    private readonly ITextOverlayContentGenerator _textOverlayContentGenerator;
    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly ContentSynergyFileGenerator _contentSynergyFileGenerator;
    private readonly IEncodeClientProvider _encodeClientProvider;
    private readonly ITaskbarBadgeService _taskbarBadgeService;

    /// <summary>
    /// Holds the progress of every active export, keyed by progress Id, so AddOrUpdate with the
    /// same progress object replaces its entry instead of adding a second one.
    /// </summary>
    public SourceCache<IExportProgress, Guid> ExportJobs { get; } = new SourceCache<IExportProgress, Guid>(x => x.Id);

    public ContentExportService(ILocalStoragePathBuilderFactory assetLocator,
        IOriginalVideoLinkProvider originalVideoLinkProvider,
        ISyncJobsRegistry syncJobsRegistry,
        IScopeAccessProvider scopeAccessProvider,
        IUserConfigurationService userConfigurationService,
        IMediaFileAnalyzer mediaFileAnalyzer,
        ITextOverlayContentGenerator textOverlayContentGenerator,
        IFileSystemHelper fileSystemHelper,
        IEncodeClientProvider encodeClientProvider,
        ITaskbarBadgeService taskbarBadgeService)
    {
        // Only the first four dependencies and the media analyzer are checked for null here; the
        // other dependencies are stored exactly as passed.
        _assetLocator = assetLocator ?? throw new ArgumentNullException(nameof(assetLocator));
        _originalVideoLinkProvider = originalVideoLinkProvider ?? throw new ArgumentNullException(nameof(originalVideoLinkProvider));
        _syncJobsRegistry = syncJobsRegistry ?? throw new ArgumentNullException(nameof(syncJobsRegistry));
        _scopeAccessProvider = scopeAccessProvider ?? throw new ArgumentNullException(nameof(scopeAccessProvider));
        _userConfigurationService = userConfigurationService;
        _mediaFileAnalyzer = mediaFileAnalyzer ?? throw new ArgumentNullException(nameof(mediaFileAnalyzer));
        _textOverlayContentGenerator = textOverlayContentGenerator;
        _fileSystemHelper = fileSystemHelper;
        _encodeClientProvider = encodeClientProvider;
        _taskbarBadgeService = taskbarBadgeService;

        // The downloader and the edit-file generator are built here rather than injected, and they
        // share the same registry, locator and configuration instances as this service.
        _downloader = new ContentDownloader(syncJobsRegistry);

        _contentSynergyFileGenerator = new ContentSynergyFileGenerator(assetLocator, userConfigurationService);
    }

    public async Task<ExportResult> ExportContent(IEnumerable<IExportContent> items, ExportOptions options, IExportProgress progress,
        Func<Task<bool>> continueWhenPrepareFailed = null, CancellationToken token = default)
    {
        // Discards the notified value, because the overall figure is always read back from every
        // job in ExportJobs.
        void UpdateOverallProgressWhenChanged(int _) => UpdateOverallProgress();
        void RemoveJobOfOverallProgress() { ExportJobs.Remove(progress); UpdateOverallProgress(); }

        // Materializes the sequence once, so the preparation, cancellation and generation steps
        // all enumerate the same items even if the source is lazy.
        items = items.ToList();
        // When the token is cancelled, the registration cancels pending sync jobs right away,
        // without waiting for the current await to notice the cancellation.
        var prepareExportCancellationRegistration = RegisterPrepareExportCancellation(items, options, token);
        try
        {
            ExportJobs.AddOrUpdate(progress);
            // Each progress notification recalculates the taskbar value on the UI scheduler, and
            // the job is removed once the sequence ends. Removal is also done in the finally block
            // below.
            progress.ObserveOn(RxApp.MainThreadScheduler).Finally(RemoveJobOfOverallProgress).Subscribe(UpdateOverallProgressWhenChanged);
            UpdateOverallProgress();

            progress.ReportStage(0, "Initializing export...");

            try
            {
                // Prepare, download and generate media
                try
                {
                    if (!await PrepareExport(items, options, progress, token))
                    {
                        // With no callback, this exception is caught by the general handler below
                        // and surfaces to the caller wrapped as an ExportException.
                        if (continueWhenPrepareFailed is null)
                            throw new Exception("Aborting export");

                        // The callback lets the caller decide whether to go on with partly
                        // prepared media. A false answer is treated the same way as a
                        // cancellation.
                        if (!await continueWhenPrepareFailed())
                        {
                            Cleanup(options.OutputPath);
                            CancelPrepareExport(items, options);
                            return ExportResult.Canceled;
                        }
                    }
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    Cleanup(options.OutputPath);
                    CancelPrepareExport(items, options);
                    return ExportResult.Canceled;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to prepare export '{OptionsTitle}'", options.Title);
                    throw new ExportException("Failed to prepare export", ex);
                }

                // This second check catches a cancellation that arrived after preparation
                // finished, before any generator has written output.
                if (token.IsCancellationRequested)
                {
                    Cleanup(options.OutputPath);
                    CancelPrepareExport(items, options);
                    return ExportResult.Canceled;
                }

                // create export
                return options switch
                {
                    ExportSynergyFileOptions synergyOptions => await ExportEdit(items, synergyOptions, progress, token),
                    ExportFolderOptions folderOptions => await ExportToFolder(items, folderOptions, progress, token),
                    ExportCsvOptions csvOptions => await ExportToCsv(items, csvOptions, progress, token),
                    _ => throw new NotSupportedException($"Unknown export options: {options.GetType()}"),
                };
            }
            finally
            {
                // The progress is completed and the job removed on every exit path, including
                // cancellation and thrown exceptions, so the taskbar never keeps a finished
                // export.
                progress.ReportComplete();

                ExportJobs.Remove(progress);
                UpdateOverallProgress();
            }
        }
        finally
        {
            prepareExportCancellationRegistration.Dispose();
        }
    }

    private CancellationTokenRegistration RegisterPrepareExportCancellation(IEnumerable<IExportContent> itemsToExport, ExportOptions options, CancellationToken token)
    {
        // Returns the default registration for tokens that cannot be cancelled, which the outer
        // finally can still dispose.
        if (!token.CanBeCanceled)
            return default;
        
        return token.Register(() =>
        {
            CancelPrepareExport(itemsToExport, options);
        });
    }

    private void UpdateOverallProgress()
    {
        // Moves the taskbar update onto the UI scheduler, because it is also triggered from the
        // finally block, which may run on a background thread.
        Scheduler.Schedule(RxApp.MainThreadScheduler, UpdateOverallProgressOnMainThread);
    }
    private void UpdateOverallProgressOnMainThread()
    {
        var jobs = ExportJobs.Items;

        // With no active jobs, the badge is sent 0 with both flags false.
        if (jobs.Count() == 0)
        {
            _taskbarBadgeService.SetTaskBarIconProgress(0, false, false);
            return;
        }

        // For example, two jobs at 40 and 80 percent average to 60, and 0.6 is sent. An average of
        // exactly 0 is shown as indeterminate instead of an empty bar.
        var overallProgress = jobs.Average(x => x.ProgressPercent);
        var isIndeterminate = overallProgress == 0;
        _taskbarBadgeService.SetTaskBarIconProgress(overallProgress / 100, true, isIndeterminate);
    }

    private async Task<ExportResult> ExportEdit(IEnumerable<IExportContent> items,
        ExportSynergyFileOptions options,
        IExportProgress progress = default,
        CancellationToken token = default)
    {
        // The edit-file generator handles the whole export by itself; this wrapper only adds
        // cleanup when that generator reports Canceled.
        var result = await _contentSynergyFileGenerator.ExportEdit(items, options, progress, token);

        if (result == ExportResult.Canceled)
        {
            Cleanup(options.OutputPath);
            CancelPrepareExport(items, options);
        }

        return result;
    }

    private Task<ExportResult> ExportToFolder(IEnumerable<IExportContent> items,
        ExportFolderOptions options,
        IExportProgress progress = default,
        CancellationToken token = default)
    {
        // GetGenerators is a lazy iterator, so the generators are only constructed when Export
        // enumerates them.
        var generators = GetGenerators(options, progress, _mediaFileAnalyzer);

        return Export(items, options, generators, progress, token);
    }

    private Task<ExportResult> ExportToCsv(IEnumerable<IExportContent> items,
        ExportCsvOptions options,
        IExportProgress progress = default,
        CancellationToken token = default)
    {
        var canExportPlaylistData = _scopeAccessProvider.ExportPlaylistData;
        // Returns Failed without creating the output folder when the scope does not allow playlist
        // export or no playlist is given.
        if (!canExportPlaylistData || options.Playlist == null)
        {
            return Task.FromResult(ExportResult.Failed);
        }

        var csvGenerator = new ContentCsvGenerator(_fileSystemHelper,
            options.OutputPath,
            options.Playlist,
            "Export.csv");

        return Export(items, options, [csvGenerator], progress, token);
    }

    private async Task<ExportResult> Export(IEnumerable<IExportContent> items,
        ExportOptions options, IEnumerable<IContentGenerator> generators,
        IExportProgress progress = default,
        CancellationToken token = default)
    {
        // Creates the output folder before any generator starts, because the generators run
        // concurrently and may all write into it.
        _fileSystemHelper.DirectoryEnsureExists(options.OutputPath);

        // Starts every generator at once. GenerateAsync turns every exception into false, so
        // WhenAll does not fault, and reading Result afterwards does not block.
        var tasks = generators.Select(async g => await GenerateAsync(g, items, token).ConfigureAwait(false)).ToArray();
        await Task.WhenAll(tasks);
        var success = tasks.All(t => t.Result);

        // A cancellation takes priority over the computed success, and the partial output is
        // deleted.
        if (token.IsCancellationRequested)
        {
            Cleanup(options.OutputPath);
            CancelPrepareExport(items, options);
            return ExportResult.Canceled;
        }

        return success ? ExportResult.Success : ExportResult.Failed;
    }

    private void CancelPrepareExport(IEnumerable<IExportContent> itemsToExport, ExportOptions options)
    {
        // Single-video exports skip this step, and their downloader cancels its own jobs when an
        // exception leaves its polling loop. Other modes cancel the sync jobs for every syncable
        // item that is not yet Done.
        var singleVideo = options is ExportFolderOptions { SingleVideo: true };
        if (!singleVideo)
        {
            _syncJobsRegistry.CancelSyncJobs(itemsToExport.OfType<ISyncableContent>().Where(item => item.MediaSyncState != MediaSyncJobState.Done));
        }
    }

    private async Task<bool> PrepareExport(IEnumerable<IExportContent> itemsToExport, ExportOptions options, IExportProgress progress, CancellationToken cancellationToken)
    {
        // In single-video mode the method waits until the media is actually downloaded. Its result
        // is the downloader's verdict, and false leads to the continue-or-abort prompt in
        // ExportContent.
        if (options is ExportFolderOptions { SingleVideo: true })
        {
            var syncableContent = itemsToExport.OfType<ISyncableContent>().ToArray();
            // More than one syncable item selects the plural entity name for the stage message.
            var multipleItemsSyncArming = syncableContent.Count() > 1;

            var preflightMessage = $"Downloading {itemsToExport.GetExportEntityName(multipleItemsSyncArming).ToLower()}...";
            progress.ReportStage(0, preflightMessage);

            return await _downloader.DownloadContentAsync(syncableContent, cancellationToken, progressValue =>
            {
                progress.ReportStage(progressValue, preflightMessage);
            });
        }

        // Only items that are not yet Done get queued. Already-synced content is never
        // scheduled again.
        var items = itemsToExport.OfType<ISyncableContent>().Where(item => item.MediaSyncState != MediaSyncJobState.Done)
            .Select(item => new MediaSyncRequest(item, SyncJobPriority.High)).ToArray();

        // Outside single-video mode, jobs are only queued at high priority, and the method returns
        // true without waiting for the downloads to finish.
        _syncJobsRegistry.ScheduleSyncJobs(items);

        return true;
    }

    private IEnumerable<IContentGenerator> GetGenerators(ExportFolderOptions options, IExportProgress progress, IMediaFileAnalyzer mediaFileAnalyzer)
    {
        var canExportPlaylistData = _scopeAccessProvider.ExportPlaylistData;
        // When allowed, the CSV generator is yielded first, alongside the video generator.
        if (canExportPlaylistData && options.Playlist != null)
        {
            yield return new ContentCsvGenerator(_fileSystemHelper,
                options.OutputPath,
                options.Playlist,
                "Export.csv");
        }

        // Exactly one video generator is yielded, and SingleVideo takes precedence over Express.
        // Only the single-video generator gets the title and an empty last argument; the other two
        // get "video".
        if (options.SingleVideo)
        {
            yield return new ContentSingleVideoGenerator(_assetLocator,
                _originalVideoLinkProvider, _userConfigurationService,
                _textOverlayContentGenerator,
                _fileSystemHelper,
                _encodeClientProvider,
                options.Title, options.OutputPath,
                options.IncludeTextOverlay,
                progress, mediaFileAnalyzer, "");
        }
        else if (options.Express)
        {
            yield return new ContentVideoExpressGenerator(_assetLocator,
                _originalVideoLinkProvider, _userConfigurationService,
                _textOverlayContentGenerator,
                _fileSystemHelper,
                _encodeClientProvider,
                options.OutputPath,
                progress, mediaFileAnalyzer, "video");
        }
        else
        {
            yield return new ContentVideoAdvancedGenerator(_assetLocator,
                _originalVideoLinkProvider, _userConfigurationService,
                _textOverlayContentGenerator,
                _fileSystemHelper,
                _encodeClientProvider,
                options.OutputPath,
                options.IncludeTextOverlay,
                progress, mediaFileAnalyzer, "video");
        }
    }

    private static async Task<bool> GenerateAsync(IContentGenerator generator, IEnumerable<IExportContent> items, CancellationToken token)
    {
        try
        {
            var success = await generator.GenerateAsync(items, token);
            // A generator that finishes after cancellation is still treated as cancelled, so its
            // partial output is cleaned up and the method returns false.
            token.ThrowIfCancellationRequested();
            return success;
        }
        catch (OperationCanceledException)
        {
            await generator.CleanupAsync();
            return false;
        }
        catch (Exception e)
        {
            // Failures are logged and reduced to false, so one failing generator does not stop the
            // others from running in Export.
            Log.Error(e, "Export failed");
            await generator.CleanupAsync();
            return false;
        }
    }

    private void Cleanup(string editFolder)
    {
        try
        {
            // Deletes the whole output folder. A failed deletion is only logged as a warning, so
            // cleanup never replaces the cancellation result with an exception.
            _fileSystemHelper.DirectoryDelete(editFolder);
        }
        catch (Exception exCleanup)
        {
            Log.Warning(exCleanup, "Error while Export cleanup");
        }
    }

    private class ContentDownloader(ISyncJobsRegistry syncJobsRegistry)
    {
        private readonly ISyncJobsRegistry _syncJobsRegistry = syncJobsRegistry ?? throw new ArgumentNullException(nameof(syncJobsRegistry));
        /// <summary>
        /// These states count as settled but unsuccessful. Together with Done, they let the polling
        /// loop end without waiting forever.
        /// </summary>
        private readonly MediaSyncJobState[] _failedStates =
        [
            MediaSyncJobState.Canceled,
            MediaSyncJobState.Failed,
            MediaSyncJobState.FailedToCache,
            MediaSyncJobState.Error,
            MediaSyncJobState.TimedOut
        ];

        /// <summary>
        /// Polls every 250 ms until every item is Done, or until every item is either Done
        /// or in a failed state. Returns true when nothing remains to download or the token is
        /// already cancelled, so that branch leaves the cancellation to the caller.
        /// </summary>
        public async Task<bool> DownloadContentAsync(IEnumerable<ISyncableContent> items, CancellationToken token, Action<int> progressCallback = null)
        {
            if (token.IsCancellationRequested)
                return true;

            // The list is fixed once, but each poll reads the live MediaSyncState and
            // DownloadProgress of the same objects.
            items = items.ToList();
            if (items.IsEmpty())
                return true;

            // Items that are already Done are not scheduled again, but they still count toward the
            // totals and the average progress below.
            var mappedItems = items
                .Where(item => item.MediaSyncState != MediaSyncJobState.Done)
                .Select(item => new MediaSyncRequest(item, SyncJobPriority.High)).ToArray();
            _syncJobsRegistry.ScheduleSyncJobs(mappedItems);
            progressCallback?.Invoke(0);

            try
            {
                while (!token.IsCancellationRequested)
                {
                    var count = items.Count(c => c.MediaSyncState is MediaSyncJobState.Done);
                    // Averages the progress over all items. For example, items at 100, 50 and 0
                    // give 50. Convert.ToInt32 rounds halves to even, so 50.5 becomes 50 and 51.5
                    // becomes 52.
                    var progress = (double)items.Sum(c => c.DownloadProgress) / items.Count();

                    progressCallback?.Invoke(Convert.ToInt32(progress));

                    if (count == items.Count())
                    {
                        break;
                    }

                    // Failed items count as settled. Once Done plus failed covers every item,
                    // further waiting cannot lead to success, so this returns false instead of
                    // looping forever.
                    var stoppedCount = items.Count(c => _failedStates.Contains(c.MediaSyncState));
                    if ((count + stoppedCount) == items.Count())
                    {
                        return false;
                    }

                    // Passing the token makes the delay throw as soon as cancellation is
                    // requested, which sends control to the catch block below.
                    await Task.Delay(TimeSpan.FromMilliseconds(250), token);
                }
            }
            catch
            {
                // Cancels the jobs of every item in the list, including those that are already
                // Done, and then rethrows the exception to the caller.
                _syncJobsRegistry.CancelSyncJobs(items);
                throw;
            }

            // This point is reached either when every item is Done, giving true, or when the loop
            // condition saw a cancellation, giving true only if everything had already finished.
            var successCount = items.Count(c => c.MediaSyncState is MediaSyncJobState.Done);
            return successCount == items.Count();
        }
    }
}
