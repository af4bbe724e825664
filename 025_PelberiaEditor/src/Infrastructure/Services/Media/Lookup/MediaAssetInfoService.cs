/*
 * Tracks what is known about each media asset by id and streams it to observers as
 * MediaAssetInfoStateNotification values. MediaAssetInfoService keeps one shared AssetCtx per id.
 * A subscription starts a background update that reads HLS master and media playlists from
 * permanent, then temporary, local storage, or falls back to an original-video link. If nothing is
 * found locally, it downloads the playlists from remote storage and polls every 30 seconds until
 * the asset is Final. File-system watchers on playlists and .ts segments republish full or
 * segments-only changes. When the last observer unsubscribes, the context is cancelled, removed
 * and disposed, so a later request builds a fresh one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Media.Formats.HLS;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Task=System.Threading.Tasks.Task;

namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup
{
    /// <summary>
    /// The service holds the shared dependencies and the per-asset table; the per-asset work is
    /// done by the nested AssetCtx.
    /// </summary>
    public class MediaAssetInfoService : IMediaAssetInfoService
    {
        private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
        private readonly IUserConfigurationService _userConfigurationService;
        private readonly IFileSystemWatcherFactory _fileSystemWatcherFactory;
        /// <summary>
        /// One context per asset id; entries are added by GetMediaAssetInfoStateObservable and
        /// removed by Remove when a context's last observer leaves.
        /// </summary>
        private readonly ConcurrentDictionary<string, AssetCtx> _assetInfos;
        
        /// <summary>
        /// Shared by every AssetCtx for the master and media playlist downloads in GetRemoteState
        /// and ProcessMasterPlaylist.
        /// </summary>
        private readonly HttpClient _httpClient;

        internal ILocalStoragePathBuilderFactory LocalPathBuilderFactory { get; }

        internal IRemoteStoragePathBuilderFactory RemotePathBuilderFactory { get; }
        
        /// <summary>
        /// Scheduler that AssetCtx.Subscribe starts the update tasks on.
        /// </summary>
        internal TaskScheduler TaskScheduler { get; }

        public MediaAssetInfoService(ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
            IRemoteStoragePathBuilderFactory remoteStoragePathBuilderFactory,
            Pelberia.Data.Web.IHttpClientBuilder httpClientBuilder,
            IOriginalVideoLinkProvider originalVideoLinkProvider,
            IUserConfigurationService userConfigurationService,
            IFileSystemWatcherFactory fileSystemWatcherFactory,
            TaskScheduler taskScheduler = null)
        {
            _assetInfos = new ConcurrentDictionary<string, AssetCtx>();

            _originalVideoLinkProvider = originalVideoLinkProvider;
            _userConfigurationService = userConfigurationService;
            _fileSystemWatcherFactory = fileSystemWatcherFactory;
            
            // Built once, with access-token refresh and authentication; the handler disables
            // automatic redirects, so redirect responses are not followed by it.
            _httpClient = httpClientBuilder
                .RefreshAccessToken()
                .Authenticate()
                .UseHandler(() => new HttpClientHandler()
                {
                    AllowAutoRedirect = false
                })
                .Build();
            
            // Only the two path-builder factories are checked for null here; the other
            // dependencies are stored as given.
            LocalPathBuilderFactory = localStoragePathBuilderFactory ?? throw new ArgumentNullException(nameof(localStoragePathBuilderFactory));
            RemotePathBuilderFactory = remoteStoragePathBuilderFactory ?? throw new ArgumentNullException(nameof(remoteStoragePathBuilderFactory));
            // Without an explicit scheduler, the concurrent side of a
            // ConcurrentExclusiveSchedulerPair over the default scheduler is used with a maximum
            // concurrency level of 3, so at most three started update tasks run at once.
            TaskScheduler = taskScheduler ?? new ConcurrentExclusiveSchedulerPair(System.Threading.Tasks.TaskScheduler.Default, 3).ConcurrentScheduler;
        }

        /// <summary>
        /// GetOrAdd returns the existing context for the id or creates one; the context is the
        /// observable itself, so all callers for one id share one subject, one last value and one
        /// set of watchers. Under a race the factory may run twice, but only one context is stored.
        /// </summary>
        public IObservable<MediaAssetInfoStateNotification> GetMediaAssetInfoStateObservable(string assetId)
        {
            return _assetInfos.GetOrAdd(assetId, (key) =>
            {
                return new AssetCtx(assetId, this, _originalVideoLinkProvider, _userConfigurationService, _fileSystemWatcherFactory);
            });
        }

        /// <summary>
        /// Called from a context's unsubscribe path; TryRemove yields null when the id is absent,
        /// so the null-conditional Dispose covers a repeated or late removal.
        /// </summary>
        internal void Remove(string assetId)
        {
            _assetInfos.TryRemove(assetId, out var ctx);
            ctx?.Dispose();
        }

        /// <summary>
        /// Per-asset observable: it replays the last known state to each new observer, keeps at
        /// most one update task in _update, and owns the file watchers and their subscriptions
        /// through _cleanUp. Its cancellation source is cancelled once and never renewed, so a
        /// context whose observers have all left is removed and replaced on the next request.
        /// </summary>
        private class AssetCtx : IObservable<MediaAssetInfoStateNotification>, IDisposable
        {
            /// <summary>
            /// File name stripped from the remote master URL in ProcessMasterPlaylist to get the
            /// base that variant URIs are appended to.
            /// </summary>
            private const string _masterM3U8 = "master.m3u8";

            private readonly MediaAssetInfoService _mediaAssetInfoService;
            private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
            private readonly IUserConfigurationService _userConfigurationService;
            private readonly IFileSystemWatcherFactory _fileSystemWatcherFactory;

            /// <summary>
            /// Guards creation of _update so concurrent Subscribe calls start only one update task.
            /// </summary>
            private readonly object _gate = new object();
            /// <summary>
            /// Holds both file watchers and their Rx subscriptions; disposing it stops further
            /// refreshes.
            /// </summary>
            private readonly System.Reactive.Disposables.CompositeDisposable _cleanUp = new System.Reactive.Disposables.CompositeDisposable();
            /// <summary>
            /// Shared by all observers of this asset; after Dispose, Rx rejects further
            /// subscriptions to it with ObjectDisposedException.
            /// </summary>
            private readonly Subject<MediaAssetInfoStateNotification> _subject = new Subject<MediaAssetInfoStateNotification>();
            /// <summary>
            /// Cancelled by Dispose and by the last unsubscribe; its token reaches the update task,
            /// downloads, delays and watcher callbacks, and PublishState stops emitting once it is
            /// set.
            /// </summary>
            private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

            /// <summary>
            /// Buffer window for .ts change events in CreateVariantsFileWatcher; events arriving
            /// within one second are handled as one batch.
            /// </summary>
            private TimeSpan SegmentsFileCheckInterval = TimeSpan.FromMilliseconds(1000);
            /// <summary>
            /// Most recent state given to PublishState; replayed to new subscribers and used as the
            /// base for segment-only refreshes and for the Final checks.
            /// </summary>
            private MediaAssetInfoState _lastValue;

            /// <summary>
            /// Running update task or null; cleared by the task's own finally, by Dispose and by
            /// the last unsubscribe, and checked in Subscribe to decide whether to start another.
            /// </summary>
            private Task _update;

            /// <summary>
            /// Set after the first local read so later update runs skip watcher creation and start
            /// from _lastValue.
            /// </summary>
            private bool HasCreatedFileWatchers;
            
            public AssetCtx(string assetId,
                MediaAssetInfoService mediaAssetInfoService,
                IOriginalVideoLinkProvider originalVideoLinkProvider,
                IUserConfigurationService userConfigurationService,
                IFileSystemWatcherFactory fileSystemWatcherFactory)
            {
                // An empty id is rejected too, with ArgumentNullException.
                if (String.IsNullOrEmpty(assetId))
                    throw new ArgumentNullException(nameof(assetId));

                 AssetId = assetId;
                 _mediaAssetInfoService = mediaAssetInfoService ?? throw new ArgumentNullException(nameof(mediaAssetInfoService));
                 _originalVideoLinkProvider = originalVideoLinkProvider;
                 _userConfigurationService = userConfigurationService;
                 _fileSystemWatcherFactory = fileSystemWatcherFactory;
            }

            /// <summary>
            /// Read on every access, so a changed quality option affects the variant order of the
            /// next playlist read.
            /// </summary>
            private EditorVideoQuality PreferredVideoQuality
            {
                get { return _userConfigurationService.Options.Current.PlaybackOptions.VideoQuality; }
            }

            public string AssetId { get; }

            public Subject<MediaAssetInfoStateNotification> Subject => _subject;

            /// <summary>
            /// Cancels before disposing the watchers and the subject, so callbacks that check the
            /// token stop instead of publishing.
            /// </summary>
            public void Dispose()
            {
                _cancellationTokenSource.Cancel();
                _update = null;
                _cleanUp.Dispose();
                _subject.Dispose();
                HasCreatedFileWatchers = false;
            }

            public IDisposable Subscribe(IObserver<MediaAssetInfoStateNotification> observer)
            {
                // The observer is attached to the subject before the replay, so it also receives
                // every state published from here on.
                var subsc = _subject.Subscribe(observer);
               
                // Local snapshot so the null check and the replay use the same state even if the
                // update task replaces _lastValue meanwhile; the replay goes to this observer
                // only, marked as a full state.
                var valueToPublish = _lastValue;
                if (valueToPublish != null)
                    observer.OnNext(new MediaAssetInfoStateNotification()
                    {
                       State = valueToPublish,
                       SegmentsStateOnlyChanged = false
                   });

                // An update is needed when nothing is known yet, the state is not Final, or it is
                // only the Unresolved placeholder; a resolved Final state needs no more work. The
                // outer _update check skips the lock in the common case, and the inner check under
                // the lock keeps two racing subscribers from starting two tasks.
                if ((valueToPublish == null || valueToPublish.FileStatus != AssetFileStatus.Final || valueToPublish.Unresolved) && _update == null)
                {
                    lock (_gate)
                    {
                        if (_update == null)
                        {
                            // The task is created cold and started explicitly on the service's
                            // TaskScheduler so its concurrency limit applies.
                            _update = CreateUpdateAssetInfoTask(_cancellationTokenSource.Token);
                            _update.Start(_mediaAssetInfoService.TaskScheduler);
                        }
                    }
                }

                // Unsubscribing the last observer tears the context down: cancellation stops the
                // update loop and watcher callbacks, and Remove drops and disposes the context
                // stored for this id, so the next request for it creates a new one.
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    subsc.Dispose();

                    if (!_subject.HasObservers)
                    {
                        _cancellationTokenSource.Cancel();
                        _mediaAssetInfoService.Remove(AssetId);
                        _update = null;
                    }
                });
            }


           /// <summary>
           /// _lastValue is updated even after cancellation, but nothing is emitted then.
           /// Exceptions thrown by observers are logged and swallowed so one failing subscriber
           /// does not end the update loop or a watcher subscription.
           /// </summary>
           private void PublishState(MediaAssetInfoState value, bool segmentsOnlyChanged = false)
            {
                _lastValue = value;

                if(_cancellationTokenSource.IsCancellationRequested)
                    return;

                try
                {
                    _subject.OnNext(new MediaAssetInfoStateNotification()
                    {
                        State = value,
                        SegmentsStateOnlyChanged = segmentsOnlyChanged
                    });
                }
                catch (Exception ex)
                {
                    Serilog.Log.Warning(ex, "Error publishing new MediaAssetInfoState");
                }
            }

            /// <summary>
            /// Builds the cold task started by Subscribe. On the first run it reads local state
            /// from permanent and temporary storage, creating watchers, and publishes it; a Final
            /// result ends the task, and a non-Final local result leaves further updates to the
            /// watchers. Only when no local state exists does it poll remote storage every 30
            /// seconds, publishing each result, until a state is Final or the token is cancelled.
            /// </summary>
            private Task CreateUpdateAssetInfoTask(CancellationToken token)
            {
                return new Task(async () =>
                {
                    try
                    {
                        MediaAssetInfoState value = null;
                        if (!HasCreatedFileWatchers)
                        {
                            try
                            {
                                // Both storages are read, in this order, so watchers exist for
                                // each; the permanent result wins when both are present. Example:
                                // permanent gives null and temporary gives a Live state, so the
                                // temporary state is published.
                                var result = await GetLocalStateAndCreateFileWatchers(token, true);
                                var res1 = await GetLocalStateAndCreateFileWatchers(token, false);
                                value = result ?? res1;
                                HasCreatedFileWatchers = true;
                               
                                if (value != null)
                                {
                                    PublishState(value);
                                    
                                    if (value.FileStatus == AssetFileStatus.Final)
                                        return;
                                }
                            }
                            catch (Exception ex)
                            {
                                Serilog.Log.Warning(ex, "Unable to gather local media asset information");
                            }
                        }
                        else
                            value = _lastValue;

                        // Reached with a null value only when no local state was found, or on a
                        // later run when nothing has been published yet.
                        if (value == null)
                        {
                            bool published = false;
                            while (true)
                            {
                                if(token.IsCancellationRequested)
                                    return;
                                
                                try
                                {
                                    // Each non-null remote state is published, so observers see
                                    // Live updates every 30 seconds until it becomes Final.
                                    value = await GetRemoteState(token);
                                   
                                    if (value != null)
                                    {
                                        published = true;
                                        PublishState(value);
                                        
                                        if (value.FileStatus == AssetFileStatus.Final)
                                            return;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Serilog.Log.Warning(ex, "Unable to gather remote media asset information");
                                }
                                finally
                                {
                                    // If the first pass produced no state, because the download or
                                    // parsing failed or returned null, an Unresolved Live
                                    // placeholder stamped with the current UTC time is published
                                    // once, so observers get a value and Subscribe still treats
                                    // the asset as needing updates. After that, only real remote
                                    // states are published.
                                    if (!published)
                                    {
                                        value = new MediaAssetInfoState()
                                        {
                                            Unresolved = true,
                                            FileStatus = AssetFileStatus.Live,
                                            AssetId = AssetId,
                                            CreatedDate = DateTime.UtcNow,
                                            LastModifiedDate = DateTime.UtcNow
                                        };
                                        
                                        published = true;
                                        PublishState(value);
                                    }
                                }
                                
                                // Task.Delay throws TaskCanceledException when the token is
                                // cancelled, which the outer catch swallows to end the loop
                                // quietly.
                                await Task.Delay(TimeSpan.FromSeconds(30), token);
                            }
                        }
                    }
                    catch(TaskCanceledException) { }
                    catch (Exception ex)
                    {
                        Serilog.Log.Error(ex, "Asset info service failed");
                    }
                    finally
                    {
                        // Clears the handle on every exit so a later Subscribe can start a new
                        // update while the state is still not Final.
                        _update = null;
                    }
                }, token);
            }

            /// <summary>
            /// Reads one local storage location. For permanent storage whose state is not Final, an
            /// original-video link, when present, replaces the HLS state; for example, a Live HLS
            /// copy plus a link yields the link's NotExisting state with one OriginalVideoSegment.
            /// </summary>
            private async Task<MediaAssetInfoState> GetLocalStateAndCreateFileWatchers(CancellationToken token, bool permanent)
            {
                var local = _mediaAssetInfoService.LocalPathBuilderFactory.Create(permanent);
                var state = await TryGetLocalVideoStateAndCreateFileWatchers(local, token);

                if (permanent && state?.FileStatus != AssetFileStatus.Final)
                {
                    var originalVideoInfo = TryGetOriginalVideoState(local);
                    
                    if(originalVideoInfo != null)
                        return originalVideoInfo;
                }

                return state;
            }
            
            /// <summary>
            /// The segments watcher is created whether or not the master file exists yet, so
            /// segments written later are tracked. A Final master returns before the master watcher
            /// is created, so a finished playlist is not watched for re-reading.
            /// </summary>
            private async Task<MediaAssetInfoState> TryGetLocalVideoStateAndCreateFileWatchers(ILocalStoragePathBuilder local, CancellationToken token)
            {
                MediaAssetInfoState value = null;
                var filePath = local.GetMasterPlaylistPath(AssetId);
                
                CreateVariantsFileWatcher(filePath, token);
                
                var fileInfo = new FileInfo(filePath);
                if(fileInfo.Exists)
                {
                   value = await ReadMetadata(filePath).ConfigureAwait(false);
                   
                   if (value != null)
                   {
                       FallbackSegmentsToVideoCache(value);
                       
                       if(value.FileStatus == AssetFileStatus.Final)
                           return value;
                   }
                }
                
                CreateMasterFileWatcher(token, fileInfo, filePath);
                return value;
            }

            /// <summary>
            /// Used only when the asset's local folder exists and the link provider has a link for
            /// it. The state marks the HLS file as NotExisting and exposes the original video as a
            /// single present segment with the link's duration; RefreshFullState keeps this state
            /// until an HLS playlist turns Final.
            /// </summary>
            private MediaAssetInfoState TryGetOriginalVideoState(ILocalStoragePathBuilder localStoragePathBuilder)
            {
                if (Directory.Exists(localStoragePathBuilder.GetPath(AssetId)))
                {
                    var link = _originalVideoLinkProvider.ReadLink(AssetId);
                    if (link != null)
                    {
                        return new MediaAssetInfoState()
                        {
                            AssetId = AssetId,
                            Location = AssetLocation.Local,
                            Name = link.Title,
                            CreatedDate = link.CreatedDate,
                            FileStatus = AssetFileStatus.NotExisting,
                            Duration = link.Duration.TotalMilliseconds,
                            LastModifiedDate = link.CreatedDate,
                            Segments = new AssetDownloader.SegmentGroup[]
                            {
                                new AssetDownloader.SegmentGroup()
                                {
                                    Variants = new List<AssetDownloader.Segment>()
                                    {
                                        new OriginalVideoSegment()
                                        {
                                            Duration = link.Duration.TotalMilliseconds,
                                            FileExists = true,
                                            Path = link.OriginalVideoPath
                                        }
                                    }
                                }
                            }
                        };
                    }
                }

                return null;
            }
            
            /// <summary>
            /// Repoints segments missing under the permanent root to the same relative path under
            /// the temporary root when a file exists there. Example: a missing P\a\seg1.ts, with
            /// permanent root P and temporary root T, becomes T\a\seg1.ts with FileExists true if
            /// that file exists, and stays unchanged otherwise. Variants are modified in place.
            /// </summary>
            private void FallbackSegmentsToVideoCache(MediaAssetInfoState info)
            {
                var permanentFolder = _mediaAssetInfoService.LocalPathBuilderFactory.Create(true).GetRootPath();
                var temporaryFolder = _mediaAssetInfoService.LocalPathBuilderFactory.Create(false).GetRootPath();
                
                foreach (var group in info.Segments)
                {
                    foreach (var variant in group.Variants)
                    {
                        if (!variant.FileExists && variant.Path.StartsWith(permanentFolder, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var temporaryPath =  variant.Path.Replace(permanentFolder, temporaryFolder);
                            if (File.Exists(temporaryPath))
                            {
                                variant.Path = temporaryPath;
                                variant.FileExists = true;
                            }
                        }
                    }
                }
            }
            
            /// <summary>
            /// Watches *.m3u8 files in the master playlist's folder. The four event kinds are
            /// merged and sampled every 500 ms, so a burst of writes yields at most one refresh per
            /// interval. Concat runs the resulting RefreshFullState calls one after another, so two
            /// reads of the playlists never overlap.
            /// </summary>
            private void CreateMasterFileWatcher(CancellationToken token, FileInfo fileInfo, string filePath)
            {
                var masterFileWatcher = _fileSystemWatcherFactory.Create(fileInfo.DirectoryName, "*.m3u8", true, true);

                _cleanUp.Add(masterFileWatcher);
                _cleanUp.Add(
                    Observable.Merge(
                            Observable.Merge(
                                Observable.Merge(
                                    Observable.FromEvent<string>(eh => masterFileWatcher.Created += eh, eh => masterFileWatcher.Created -= eh),
                                    Observable.FromEvent<string>(eh => masterFileWatcher.Renamed += eh, eh => masterFileWatcher.Renamed -= eh)
                                ),
                                Observable.FromEvent<string>(eh => masterFileWatcher.Deleted += eh, eh => masterFileWatcher.Deleted -= eh)
                            ),
                            Observable.FromEvent<string>(eh => masterFileWatcher.Changed += eh, eh => masterFileWatcher.Changed -= eh)
                        )
                        .Sample(TimeSpan.FromMilliseconds(500))
                        .SubscribeOn(TaskPoolScheduler.Default)
                        .Select(_ =>
                        {
                            // The event payload is ignored: each event re-reads the same master
                            // playlist, using the context token rather than the Rx one.
                            return Observable.FromAsync(ct => RefreshFullState(filePath, token));
                        }).Concat()
                        .Subscribe()
                );
            }

            /// <summary>
            /// Watches *.ts files under the folder one level above the master playlist's folder;
            /// for a master at R\A\hls\master.m3u8 that is R\A. Events are batched per
            /// SegmentsFileCheckInterval, empty batches are dropped, and each batch of changed
            /// paths goes to RefreshSegmentsState.
            /// </summary>
            private void CreateVariantsFileWatcher(string masterPlaylist, CancellationToken token)
            {
                var hlsFolder = System.IO.Path.GetDirectoryName(masterPlaylist);
                var fileWatcher = _fileSystemWatcherFactory.Create(System.IO.Path.GetDirectoryName(hlsFolder), "*.ts", true, false);

                _cleanUp.Add(fileWatcher);
                _cleanUp.Add(
                    Observable.Merge(
                            Observable.Merge(
                                Observable.Merge(
                                    Observable.FromEvent<string>(eh => fileWatcher.Created += eh, eh => fileWatcher.Created -= eh),
                                    Observable.FromEvent<string>(eh => fileWatcher.Renamed += eh, eh => fileWatcher.Renamed -= eh)
                                ),
                                Observable.FromEvent<string>(eh => fileWatcher.Deleted += eh, eh => fileWatcher.Deleted -= eh)
                            ),
                            Observable.FromEvent<string>(eh => fileWatcher.Changed += eh, eh => fileWatcher.Changed -= eh)
                        )
                        .Buffer(SegmentsFileCheckInterval)
                        .Where(x => x.Any())
                        .SubscribeOn(TaskPoolScheduler.Default)
                        .Subscribe(x =>
                        {
                            RefreshSegmentsState(x, masterPlaylist, token);
                        })
                );
            }

            /// <summary>
            /// Updates only the existence flags of segments whose paths appear in the batch,
            /// matched by exact string comparison. The _lastValue snapshot is modified in place, so
            /// observers holding that object see the new flags, and it is republished with
            /// SegmentsStateOnlyChanged set only when a flag flipped. Nothing happens before a
            /// first state exists or when the master playlist file is gone.
            /// </summary>
            private void RefreshSegmentsState(IList<string> filesChanged, string masterPlaylist, CancellationToken token)
            {
                var infoCopy = _lastValue;
                
                if(token.IsCancellationRequested)
                    return;
                
                if(!File.Exists(masterPlaylist))
                    return;
                
                if (infoCopy != null && infoCopy.Segments != null)
                {
                    bool changed = false;
                    foreach (var variant in infoCopy.Segments.SelectMany(x => x.Variants)
                                 .Where(x => filesChanged.Contains(x.Path)))
                    {
                        var variantExists = File.Exists(variant.Path);
                        
                        if (variant.FileExists != variantExists)
                        {
                            changed = true;
                            variant.FileExists = variantExists;
                        }
                    }

                    if (changed)
                        PublishState(infoCopy, true);
                }
            }
        
            /// <summary>
            /// Re-reads the master and variant playlists after a playlist file event; a Final state
            /// already known is never replaced.
            /// </summary>
            private async Task RefreshFullState(string filePath, CancellationToken token)
            {
                if(token.IsCancellationRequested)
                    return;
                
                var infoCopy = _lastValue;
                if (infoCopy?.FileStatus == AssetFileStatus.Final)
                    return;

                var state = await ReadMetadata(filePath).ConfigureAwait(false);
                
                if (state != null)
                {
                    var lastVariants = infoCopy?.Segments?.SelectMany(x => x.Variants);
                    // While the last state is the original-video placeholder, a non-Final HLS
                    // state is not published, so the original file stays in use until the HLS copy
                    // is Final. An empty variant list also makes All return true and falls under
                    // the same rule.
                    if (!(lastVariants != null && lastVariants.All(variant => variant is OriginalVideoSegment)) || state.FileStatus == AssetFileStatus.Final)
                        PublishState(state);
                }
            }
        
            /// <summary>
            /// Downloads the remote master playlist into the temporary local folder, then parses
            /// whatever master file is there. A FileDownloadException is only logged at Debug
            /// level, so an earlier local copy can still be used; with no local file,
            /// GetMasterPlaylist returns null and so does this method.
            /// </summary>
            private async Task<MediaAssetInfoState> GetRemoteState(CancellationToken token)
            {
                var local = _mediaAssetInfoService.LocalPathBuilderFactory.Create(false);
                var localMaster = local.GetMasterPlaylistPath(AssetId);
                var localFolder =  Path.GetDirectoryName(localMaster);
                
                var remote = _mediaAssetInfoService.RemotePathBuilderFactory.Create();

                var masterPlaylist = remote.GetMasterPlaylistPath(AssetId);
                
                var downloader = new FileDownloader(_mediaAssetInfoService._httpClient, new SemaphoreSlim(1, 1), masterPlaylist, localFolder);
                
                try
                {
                    await downloader.DownloadAsync(token);
                }
                catch (FileDownloadException ex)
                {
                    Serilog.Log.Debug(ex,"Download failed {Status}", ex.StatusCode);
                }

                var tupleResult = GetMasterPlaylist(localMaster);

                return await ProcessMasterPlaylist(_mediaAssetInfoService._httpClient, new Uri(masterPlaylist), localFolder, tupleResult, token);
            }
            
            /// <summary>
            /// Tries variants in order of the preferred playback quality: each media playlist is
            /// downloaded beside the local master copy and then read, and the first variant that
            /// yields a state wins. An exception for one variant is swallowed and the next is
            /// tried; returns null when none succeed or the master is missing.
            /// </summary>
            private async Task<MediaAssetInfoState> ProcessMasterPlaylist(HttpClient client, Uri uri, string directoryName,
                Tuple<HLSMasterPlaylist, FileInfo> masterPlaylist, CancellationToken ct)
            {
                if (masterPlaylist == null)
                    return null;

                // Example: .../x/master.m3u8 gives .../x/, and a variant URI v1/index.m3u8 becomes
                // .../x/v1/index.m3u8.
                var root = uri.OriginalString.Replace(_masterM3U8, string.Empty);
                foreach (var variant in masterPlaylist.Item1.Variants.VariantsSortedByPriority(PreferredVideoQuality))
                {
                    try
                    {
                        var mediaPlaylistUri = root + variant.Uri;
                        // The local path mirrors the variant URI under the master's folder, which
                        // is where ReadVariantMetadata looks for it.
                        var mediaPlaylistLocalPath = Path.Combine(directoryName, variant.Uri);

                        var downloader = new FileDownloader(client, new SemaphoreSlim(1, 1), mediaPlaylistUri, Path.GetDirectoryName(mediaPlaylistLocalPath));
                        await downloader.DownloadAsync(ct).ConfigureAwait(false);

                        var result = await ReadRemoteMetadata(masterPlaylist, directoryName, variant).ConfigureAwait(false);

                        if (result != null)
                            return result;
                    }
                    catch
                    {
                    }
                }

                return null;
            }

            /// <summary>
            /// Builds a Local state from a master playlist file: created date from a session-data
            /// entry when it parses as a date, name from the title, and last-modified from the
            /// master file, which ReadVariantMetadata then overwrites. With a given variant only
            /// that one is read; otherwise variants are tried in preference order and the first
            /// readable one wins. Returns null if the master is missing or no variant can be read.
            /// </summary>
            private async Task<MediaAssetInfoState> ReadMetadata(string filePath, HLSVariant hlsVariant = null)
            {
                var rez = new MediaAssetInfoState()
                {
                    AssetId = AssetId,
                    Location = AssetLocation.Local,
                };

                var masterPlaylist = GetMasterPlaylist(filePath);
                if (masterPlaylist != null)
                {
                   if(DateTime.TryParse(masterPlaylist.Item1.GetSessionDataValue("com.ixtanor.vidsdk.created"), out var createdDate))
                        rez.CreatedDate = createdDate;
                    
                    rez.Name = masterPlaylist.Item1.Title;
                    rez.LastModifiedDate = masterPlaylist.Item2.LastWriteTime;

                    if (hlsVariant != null)
                    {
                        var result = await ReadVariantMetadata(rez, masterPlaylist.Item2.DirectoryName, hlsVariant, masterPlaylist);
                        if (result != null)
                            return result;
                    }
                    else
                    {
                        foreach (var variant in masterPlaylist.Item1.Variants.VariantsSortedByPriority(PreferredVideoQuality))
                        {
                            var result = await ReadVariantMetadata(rez, masterPlaylist.Item2.DirectoryName, variant, masterPlaylist);
                            if (result != null)
                                return result;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Same as ReadMetadata but marks the state Remote and takes an already parsed master,
            /// so the caller must pass a non-null tuple. A given variant is looked up under
            /// rootDir; without one, variants are looked up in the master file's own folder.
            /// </summary>
            private async Task<MediaAssetInfoState> ReadRemoteMetadata(
                Tuple<HLSMasterPlaylist, FileInfo> masterPlaylist, string rootDir, HLSVariant hlsVariant = null)
            {
                var rez = new MediaAssetInfoState()
                {
                    AssetId = AssetId,
                    Location = AssetLocation.Remote,
                };

                if (DateTime.TryParse(masterPlaylist.Item1.GetSessionDataValue("com.ixtanor.vidsdk.created"), out var createdDate))
                    rez.CreatedDate = createdDate;

                rez.Name = masterPlaylist.Item1.Title;
                rez.LastModifiedDate = masterPlaylist.Item2.LastWriteTime;

                if (hlsVariant != null)
                {
                    var result = await ReadVariantMetadata(rez, rootDir, hlsVariant, masterPlaylist);
                    if (result != null)
                        return result;
                }
                else
                {
                    foreach (var variant in masterPlaylist.Item1.Variants.VariantsSortedByPriority(PreferredVideoQuality))
                    {
                        var result = await ReadVariantMetadata(rez, masterPlaylist.Item2.DirectoryName, variant, masterPlaylist);
                        if (result != null)
                            return result;
                    }
                }

                return null;
            }

            /// <summary>
            /// Reads one media playlist and completes the passed state in place: duration is the
            /// playlist total in milliseconds, FileStatus is Final when the playlist is final and
            /// Live otherwise, and Segments come from the local presence check. Any failure,
            /// including a missing file or a non-media playlist, yields null so callers move on to
            /// the next variant.
            /// </summary>
            private async Task<MediaAssetInfoState> ReadVariantMetadata(MediaAssetInfoState rez, string directoryName, HLSVariant hlsVariant, Tuple<HLSMasterPlaylist, FileInfo> masterPlaylist)
            {
                try
                {
                    var fileInfo = new FileInfo(Path.Combine(directoryName, hlsVariant.Uri));
                    if (fileInfo == null || !fileInfo.Exists)
                        return null;
                    
                    var mediaPlaylist = new HLSSerializer().Deserialize(File.ReadAllText(fileInfo.FullName)) as HLSMediaPlaylist;
                    if (mediaPlaylist != null)
                    {
                        rez.Duration = mediaPlaylist.TotalDuration.TotalMilliseconds;
                        rez.LastModifiedDate = fileInfo.LastWriteTime;
                        rez.FileStatus = mediaPlaylist.IsFinal ? AssetFileStatus.Final : AssetFileStatus.Live;
                        // With the master in directoryName, R\A\hls gives rootDir R, and the
                        // master at R\A\hls\master.m3u8 gives folder name A for the presence
                        // lookup; a variant without bandwidth passes 0.
                        var rootDir = Path.GetDirectoryName(Path.GetDirectoryName(directoryName));
                        var presence = await new AssetDownloader(rootDir).GetLocalAssetPresencePercent("", masterPlaylist.Item2.Directory.Parent.Name, true, null, (int)hlsVariant.Bandwidth.GetValueOrDefault()).ConfigureAwait(false);
                        rez.Segments = presence.Item2;
                        return rez;
                    }
                }
                catch
                {
                }

                return null;
            }

            /// <summary>
            /// Parses a master playlist file and pairs it with its FileInfo, whose LastWriteTime
            /// and folder callers use. Returns null for an empty path, a missing file, or a read or
            /// parse error, which is logged at Information level. If the content parses to
            /// something other than a master playlist, the tuple holds a null playlist.
            /// </summary>
            private static Tuple<HLSMasterPlaylist, FileInfo> GetMasterPlaylist(string masterPath)
            {
                if (string.IsNullOrEmpty(masterPath))
                    return null;

                try
                {
                    var fileInfo = new FileInfo(masterPath);

                    if (fileInfo == null || !fileInfo.Exists)
                        return null;
                    
                    var hlsSerializer = new HLSSerializer();
                    return new Tuple<HLSMasterPlaylist, FileInfo>(hlsSerializer.Deserialize(File.ReadAllText(fileInfo.FullName)) as HLSMasterPlaylist, fileInfo);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Information(ex, "Failed to read {HlsPlaylistFile}", masterPath);
                }
                return null;
            }
        }
    }

}
