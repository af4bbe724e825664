/*
 * Runs a dialog that shows how much disk space the video cache uses and lets the user delete it.
 * It also opens the dialog by itself when the cache grows past the low limit or free disk space
 * falls below that limit. Selecting an asset in either video player starts two main-thread timers:
 * one refreshes SizeCache, and the other runs a size and free-space check through Job, whose
 * result goes through _setIsLowLimitCache to decide whether to open the dialog. Leaving the video
 * view, or disposing the view model, stops both timers. Opening the dialog pauses any playing
 * player, and hiding it resumes them.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Common;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels
{
    public class VideoCacheViewModel : AsyncViewModelBase
    {
        private readonly IMultiAngleVideoPlayer _multiAngleVideoPlayer;
        private readonly ISideBySideVideoPlayer _sideBySideVideoPlayer;
        private readonly IVideoConfigurationProvider _configurationProvider;
        private readonly Job<bool> _jobCheckLowLimitCache;
        private readonly ISubject<bool> _setIsLowLimitCache = new Subject<bool>();
        private bool _isRemoving;
        /// <summary>
        /// Each navigation into a video view clears this, and the prompt subscriber sets it, so the
        /// automatic prompt is handled at most once per visit.
        /// </summary>
        private bool _lowLimitShown;
        private bool _isVisible;
        private bool _isLowLimitCacheVisible;
        /// <summary>
        /// True when the automatic check opened the dialog because the cache is over its limit;
        /// together with IsLowLimitCacheVisible it tells CancelCommand that an automatic prompt was
        /// dismissed.
        /// </summary>
        private bool _isOpenLowLimitDialog;
        /// <summary>
        /// Read by the check timer's filter; CancelCommand clears it, which silences checks until
        /// the timer is disposed and then created again.
        /// </summary>
        private bool _enableCheckLowLimitCache;
        private IDisposable _disposableUpdateCacheSize;
        private IDisposable _disposableCheckLowLimitCache;
        private IDisposable _restorePlayerState;
        private IVideoFolderManagement _cache;
        private readonly IVideoTelemetry _videoTelemetry;
        /// <summary>
        /// Free disk space, written by CheckLimit and compared with SizeLowCache by the prompt
        /// subscriber.
        /// </summary>
        private long _sizeDisk;
        private long _sizeCache;
        private string _videoCachePath;

        public VideoCacheViewModel(INavigationStateProvider navigationStateProvider,
            IVideoConfigurationProvider configurationProvider,
            IMultiAngleVideoPlayer multiAngleVideoPlayer,
            ISideBySideVideoPlayer sideBySideVideoPlayer,
            IVideoFolderManagement cache,
            INavigationStateProvider navigation,
            IVideoTelemetry videoTelemetry)
        {
            // Captured by the player subscriptions and by CancelCommand; it becomes true when
            // DisposableUpdateCacheSize creates the check timer, and CancelCommand resets it.
            var enableCheckLowLimitCache = false;

            _cache = cache;
            _configurationProvider = configurationProvider;
            _videoTelemetry = videoTelemetry;

            _multiAngleVideoPlayer = multiAngleVideoPlayer;
            _sideBySideVideoPlayer = sideBySideVideoPlayer;
            navigation.GoToAtBatVideo.Listen(this, v => _lowLimitShown = false).DisposeWith(this);
            navigation.GoToDataPanelVideo.Listen(this, (v, p, o) => _lowLimitShown = false).DisposeWith(this);
            navigation.OpenMultiangleVideoView.Listen(this, _ => _lowLimitShown = false).DisposeWith(this);
            navigation.OpenSideBySidePlayView.Listen(this, _ => _lowLimitShown = false).DisposeWith(this);
            // The first non-null asset selected in either player starts the timers; later
            // selections find them running and leave them unchanged.
            _multiAngleVideoPlayer.WhenAnyValue(_ => _.SelectedAsset).Where(a => a != null)
                .Subscribe(videoAsset => enableCheckLowLimitCache = DisposableUpdateCacheSize(enableCheckLowLimitCache))
                .DisposeWith(this);
            _sideBySideVideoPlayer.WhenAnyValue(_ => _.SelectedAsset).Where(a => a != null)
                .Subscribe(videoAsset => enableCheckLowLimitCache = DisposableUpdateCacheSize(enableCheckLowLimitCache))
                .DisposeWith(this);

            // Leaving the video view stops both timers, and the next asset selection creates them
            // again; the Disposable.Create below also stops them when the view model itself is
            // disposed.
            navigationStateProvider.ReturnBackFromVideoView.Listen(this, DisposeCacheCheckers).DisposeWith(this);
            navigationStateProvider.ReturnToPreviousView.Listen(this, DisposeCacheCheckers).DisposeWith(this);
            Disposable.Create(DisposeCacheCheckers).DisposeWith(this);

            // Every check goes through this one Job, so overlapping ticks share a single pending
            // size and free-space query.
            _jobCheckLowLimitCache = new Job<bool>(CheckLimit);

            // Deleting is allowed only while the cache holds data and no other busy operation is
            // running.
            RemoveCommand = ReactiveCommandFactory.CreateAsyncTask(
                this.WhenAnyValue(vm => vm.SizeCache, vm => vm.IsBusy)
                    .Select(tuple => tuple.Item1 > 0 && !tuple.Item2), RemoveCache);

            // Cancel always hides the dialog; when the dialog came from an automatic prompt, it
            // also turns off further automatic checks by clearing the flag that the timer filter
            // reads.
            CancelCommand = ReactiveCommandFactory.Create(
                this.WhenAnyValue(vm => vm.IsBusy)
                    .Select(b => !b),
                () =>
                {
                    IsVisible = false;
                    if (!IsLowLimitCacheVisible && !_isOpenLowLimitDialog)
                        return;
                    enableCheckLowLimitCache = false;
                    _enableCheckLowLimitCache = false;
                    _isOpenLowLimitDialog = false;
                    IsLowLimitCacheVisible = false;
                });
            navigationStateProvider.ShowInfoCache.Listen(this, Open);

            // The prompt is considered only while the dialog is hidden and not yet handled in this
            // visit. isOpen means the cache exceeds LowLimitCache, and show means free disk space
            // is below it; either one opens the dialog, and in every case _lowLimitShown is set.
            _setIsLowLimitCache
                .Where(a => !IsVisible && !_lowLimitShown)
                .ObserveOnUI()
                .Subscribe(isOpen =>
                {
                    var show = _sizeDisk < SizeLowCache;
                    if (isOpen || show)
                        Open();

                    _isOpenLowLimitDialog = isOpen;
                    _lowLimitShown = true;
                    IsLowLimitCacheVisible = show;

                }).DisposeWith(this);
            // WhenAnyValue also emits the initial false, when there is nothing to restore yet;
            // after that, each hide resumes the players that Open paused.
            this.WhenAnyValue(v => v.IsVisible).Where(v => !v)
                .Subscribe(a => { RestorePlayerState(); })
                .DisposeWith(this);
        }

        /// <summary>
        /// One threshold serves both as the cache size limit and as the free-space floor.
        /// </summary>
        public long SizeLowCache => _cache.LowLimitCache;

        public ReactiveCommand<System.Reactive.Unit> RemoveCommand { get; }
        public ReactiveCommand<System.Reactive.Unit> CancelCommand { get; }

        /// <summary>
        /// RemoveCache reads this to choose a partial delete down to the limit rather than a full
        /// delete.
        /// </summary>
        public bool IsOverLimit => SizeCache > _cache.LowLimitCache || IsLowLimitCacheVisible;

        public bool IsVisible
        {
            get => _isVisible;
            set => this.RaiseAndSetIfChanged(ref _isVisible, value);
        }

        public long SizeCache
        {
            get => _sizeCache;
            set => this.RaiseAndSetIfChanged(ref _sizeCache, value);
        }

        public bool IsLowLimitCacheVisible
        {
            get => _isLowLimitCacheVisible;
            set => this.RaiseAndSetIfChanged(ref _isLowLimitCacheVisible, value);
        }

        public string VideoCachePath
        {
            // The getter returns the two-line display form from GetRelativePath, not the stored
            // path.
            get => GetRelativePath(_videoCachePath);
            set => this.RaiseAndSetIfChanged(ref _videoCachePath, value);
        }

        public async Task UpdateSizeDirectories(CancellationToken cancellation = default)
        {
            SizeCache = await _cache.GetVideoFolderSizeAsync(cancellation);
            // IsOverLimit has no backing field and depends on SizeCache, so its change is raised
            // by hand after each refresh.
            this.RaisePropertyChanged(nameof(IsOverLimit));
        }

        protected override Task OnInitializeAsync(CancellationToken cancellation = default)
        {
            return UpdateSizeDirectories(cancellation);
        }

        private bool DisposableUpdateCacheSize(bool enableCheckLowLimitCache)
        {
            // Each timer is created at most once until DisposeCacheCheckers clears its field.
            if (_disposableCheckLowLimitCache == null)
            {
                enableCheckLowLimitCache = true;
                _enableCheckLowLimitCache = true;
                // First check after 3 seconds, then every 30; a tick is skipped while the dialog
                // is visible, checks are disabled, or a delete is running.
                _disposableCheckLowLimitCache = Observable.Timer(TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(30), RxApp.MainThreadScheduler)
                    .Where(_ => !IsVisible && _enableCheckLowLimitCache && !_isRemoving).SubscribeAsync(async u => await TryLowLimitCache());
            }
            
            if (_disposableUpdateCacheSize == null)
            {
                // The size refresh runs at once and then every 15 seconds, skipping ticks during a
                // delete.
                _disposableUpdateCacheSize = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(15), RxApp.MainThreadScheduler)
                    .Where(_ => !_isRemoving).SubscribeAsync(async _ => await UpdateSizeDirectories());
            }

            // Returns true if the check timer was just created; otherwise the caller's value comes
            // back unchanged.
            return enableCheckLowLimitCache;
        }

        private void DisposeCacheCheckers()
        {
            _disposableCheckLowLimitCache?.Dispose();
            _disposableCheckLowLimitCache = null;
            _disposableUpdateCacheSize?.Dispose();
            _disposableUpdateCacheSize = null;
        }

        private string GetRelativePath(string path)
        {
            var maxLength = 60;
            // A null path, or one of 60 characters or fewer, is returned as it is.
            if (path == null || path.Length <= maxLength)
                return path;

            var line1 = "";
            var line2 = "";

            var separator = System.IO.Path.DirectorySeparatorChar;
            var parts = path.Split(separator);

            var line1Key = 0;
            // line1 is the longest run of leading segments, joined with the separator, that fits
            // in 60 characters; the loop stops before taking every segment.
            for (int i = 1; i < parts.Length; i++)
            {
                var candidate = string.Join(separator.ToString(), parts.Take(i));
                if (candidate.Length > maxLength)
                    break;
                line1 = candidate;
                line1Key = i;
            }

            // line2 starts at the next segment with a leading separator and grows while it fits in
            // 60 characters.
            for (int i = line1Key + 1; i <= parts.Length; i++)
            {
                var candidate = System.IO.Path.DirectorySeparatorChar + string.Join(separator.ToString(), parts.Skip(line1Key).Take(i - line1Key));
                if (candidate.Length > maxLength)
                    break;
                line2 = candidate;
            }

            // line2's leading separator replaces the one dropped at the split, so full coverage
            // makes the lengths sum to the path's length. Example: a 40-character folder and a
            // 30-character file make a 71-character path; line1 has 40 characters and line2 has
            // 31, summing to 71, so no ellipsis. Any shortfall means segments were dropped.
            if (line1.Length + line2.Length < path.Length)
            {
                return line1 + "\n" + line2 + "...";
            }

            return line1 + "\n" + line2;
        }

        private void RestorePlayerState()
        {
            // Disposing the chain built by PauseAndRestorePlayerState resumes each player it
            // paused; clearing the field keeps a later hide from resuming them again.
            _restorePlayerState?.Dispose();
            _restorePlayerState = null;
        }

        private async void Open()
        {
            if (_multiAngleVideoPlayer?.IsPlaying == true)
                await PauseAndRestorePlayerState(_multiAngleVideoPlayer);
            if (_sideBySideVideoPlayer?.IsPlaying == true)
                await PauseAndRestorePlayerState(_sideBySideVideoPlayer);

            // Not awaited, so the dialog shows at once and SizeCache changes when the query
            // completes.
            UpdateSizeDirectories();
            VideoCachePath = _configurationProvider.VideoCacheFolder;
            IsVisible = true;
        }

        private async Task PauseAndRestorePlayerState(IVideoPlayer videoPlayer)
        {
            var previousRestore = _restorePlayerState;
            // Wraps the earlier restore: disposing this one first resumes the earlier paused
            // player and then this one, so both players resume when both were paused.
            _restorePlayerState = Disposable.Create(() => { previousRestore?.Dispose(); videoPlayer.Play(false); });
            await videoPlayer.Pause();
        }

        private async Task RemoveCache()
        {
            // This flag pauses both timers during the delete, and the finally resets it even if
            // the delete throws.
            _isRemoving = true;

            _videoTelemetry.TrackUserAction(
                "app.videoCacheDeleted",
                "User deleted video cache",
                actionContext: IsOverLimit ? "recommended" : "all");

            using (MakeBusy(BusyIndicator.ClearingVideoCache))
            {
                try
                {
                    // The telemetry context and the delete mode are both taken from IsOverLimit
                    // before deleting: UseLowLimit when over the limit, Full otherwise.
                    await _cache.DeleteVideoFilesAsync(IsOverLimit ? DeleteVideoCacheMode.UseLowLimit : DeleteVideoCacheMode.Full);
                }
                finally
                {
                    _isRemoving = false;
                }
            }

            // Not awaited; the dialog closes without waiting for the new size.
            UpdateSizeDirectories();
            if (IsLowLimitCacheVisible)
                IsLowLimitCacheVisible = false;
            if (_isOpenLowLimitDialog)
                _isOpenLowLimitDialog = false;

            IsVisible = false;
        }

        /// <summary>
        /// Reads the cache size and then the free disk space. Only the cache size decides the
        /// result, while free space is kept in _sizeDisk for the prompt subscriber.
        /// </summary>
        private async Task<bool> CheckLimit()
        {
            var response = await _cache.GetVideoFolderSizeAsync();
            _sizeDisk = await _cache.GetDiskInfoFreeSpaceAsync();
            return response > _cache.LowLimitCache;
        }

        private async Task<bool> TryLowLimitCache()
        {
            bool isLowLimitCache;
            try
            {
                isLowLimitCache = await _jobCheckLowLimitCache.Run();
            }
            catch (Exception e)
            {
                // A failed check is logged and the timer goes on; the next tick checks again.
                this.LogError(e, "Video cache low limit check failed.");
                return false;
            }

            // The prompt subscriber receives every successful result; the timer ignores the
            // returned value.
            _setIsLowLimitCache.OnNext(isLowLimitCache);
            return isLowLimitCache;
        }

        /// <summary>
        /// Coalesces calls: while a run is pending, Run returns that same task instead of starting
        /// another run.
        /// </summary>
        private class Job<T>
        {
            private readonly object _sync = new object();
            private readonly Func<Task<T>> _func;
            private TaskCompletionSource<T> _taskSource;

            public Job(Func<Task<T>> func)
            {
                _func = func;
            }

            public Task<T> Run()
            {
                bool runAsync;
                lock (_sync)
                {
                    // A new run starts only when there was none or the last one has finished;
                    // IsCompleted is also true for faulted tasks.
                    runAsync = _taskSource == null || _taskSource.Task.IsCompleted || _taskSource.Task.IsFaulted;
                    if (runAsync)
                        _taskSource = new TaskCompletionSource<T>();
                }

                if (runAsync)
                {
                    // The function runs on the thread pool, and its result or exception completes
                    // the shared task, so each caller awaiting it sees the same outcome.
                    Task.Run(async () =>
                    {
                        try
                        {
                            var result = await _func();
                            _taskSource.SetResult(result);
                        }
                        catch (Exception e)
                        {
                            _taskSource.SetException(e);
                        }
                    });
                }

                return _taskSource.Task;
            }
        }
    }
}
