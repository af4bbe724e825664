/*
 * Keeps one asset's row in the media sync panel: its name, location, size on disk and download
 * state. Initialize loads the asset's view model and gets the asset's hyper asset map, forcing a
 * resolve when none is cached. It then follows the map's local cache, local permanent and remote
 * streams. Each update stores the item and, on the dispatcher, grows SizeOnDisk and calls
 * ResolveMediaState, which picks a local item and lets UpdateLocation set Location, progress and
 * sync state. The Apply methods send name and date changes through the dispatcher, and SetName
 * decides when a name may replace the "[Resolving]" placeholder. Start and stop download go to the
 * sync jobs registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using Pelberia;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Primitives;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Client;

namespace Pelberia.Editor.ViewModel.Panels;

public class AssetMediaSyncViewModel : MediaSyncRowBaseViewModel<MediaSourceBase>,
	IStreamMediaContent, IDisposable
{
	private string m_name;
	private Location m_location;
	private DateTime m_lastModifiedDate;
	private bool m_isLive;
	private bool m_unresolved;
	private bool m_isResolving;
	private long m_sizeOnDisk;
	private bool m_isPlaying;
	private AssetViewModel m_assetViewModel;
	private bool m_canUpload;
	private bool m_canConvertAndUpload;
	private readonly IAssetViewModelSharedCommands _assetViewModelSharedCommands;
	private readonly IAssetManager _assetManager;
	private readonly ISyncJobsRegistry _syncJobsRegistry;
	private readonly IHyperManagerService _hyperManagerService;
	private readonly IDispatcher _dispatcher;
	private readonly ISchedulerProvider _schedulerProvider;
	/// <summary>
	/// The three map items stay null until a resolve succeeds; Initialize, Update and the stream
	/// callbacks write them, and ResolveMediaState reads them.
	/// </summary>
	private IHyperAssetMapItem _localCacheAssetInfo;
	private IHyperAssetMapItem _localPermanentAssetInfo;
	private IHyperAssetMapItem _remoteAssetInfo;
	
	/// <summary>
	/// Holds the constructor's command subscription and all three stream subscriptions made by
	/// Initialize, so Dispose ends them together.
	/// </summary>
	private readonly CompositeDisposable _disposables = new();
	/// <summary>
	/// A serial disposable, so giving it a new set of subscriptions disposes the set made for the
	/// previous asset view model.
	/// </summary>
	private readonly SerialDisposable _assetViewModelSubscriptions = new();
	public override string Id => Model.MediaIdentifier;
	/// <summary>
	/// Resolving is both the initial Name and the sentinel SetName checks; CannotResolve is a
	/// suffix that SetName adds and removes.
	/// </summary>
	private static readonly string Resolving = "[Resolving]";
	private static readonly string CannotResolve = "[Cannot resolve]";
    public string Title => Name;
    public string AssetID => GetMediaSource()?.AssetRef?.AssetID;
    public MediaContentType ContentType => MediaContentType.AssetMediaSync;
    public StreamPlaybackMode MediaMode { get => StreamPlaybackMode.PlayAll; set { } }
	public override IPlaybackContent Content => this;
    public override string SyncId
    {
	    get
	    {
		    // When the base sync id is null or empty, the row's media identifier is used instead.
		    var res = base.SyncId;
		    if (string.IsNullOrEmpty(res))
		    {
			    res = Id;
		    }

		    return res;
	    }
    }

    public bool CanTrim { get; }
	public bool CanSwitchPlayerMode { get; }
	public bool CanStartLate => false;

	public string Name
	{
		get => m_name;
		set => Set(ref m_name, value);
	}

	public Location Location
	{
		get => m_location;
		set => Set(ref m_location, value);
	}

	public DateTime LastModifiedDate
	{
		get => m_lastModifiedDate;
		set => Set(ref m_lastModifiedDate, value);
	}

	public bool IsLive
	{
		get => m_isLive;
		set => Set(ref m_isLive, value);
	}

	public bool Unresolved
	{
		get => m_unresolved;
		set => Set(ref m_unresolved, value);
	}

	public bool IsResolving
	{
		get => m_isResolving;
		set => Set(ref m_isResolving, value);
	}

	public long SizeOnDisk
	{
		get => m_sizeOnDisk;
		set => Set(ref m_sizeOnDisk, value);
	}

	/// <summary>
	/// Size only grows, because several sources report sizes and the largest is kept: with
	/// SizeOnDisk 500, a report of 300 leaves 500 and a report of 900 sets 900.
	/// </summary>
	private void UpdateSizeOnDisk(long size )
	{
		if( size > SizeOnDisk )
		{
			SizeOnDisk = size;
		}
	}
	public ulong? TrimInTime { get; }
	public ulong? TrimOutTime { get; }
	public ulong? StartTime { get; }
	public ulong? EndTime { get; }
	public double Duration { get; }
	public bool IsPlaying
	{
		get => m_isPlaying;
		set => Set(ref m_isPlaying, value);
	}

    public AssetViewModel AssetViewModel
	{
		get => m_assetViewModel;
		private set => Set(ref m_assetViewModel, value);
	}
    public IAsyncCommand UploadAssetCommand { get; private set; }
    public IAsyncCommand ConvertAndUploadAssetCommand { get; private set; }
    public IDelegateCommand StartDownloadCommand { get; private set; }
    public IDelegateCommand StopDownloadCommand { get; private set; }

	/// <summary>
	/// Callers are told about changes through an explicit RaisePropertyChanged (the asset's local
	/// status followed once its view model is loaded, and Update), not through a setter.
	/// </summary>
	public bool IsOriginalOrImporting => AssetViewModel?.LocalStatus is LocalAssetStatus.Original or LocalAssetStatus.Importing;

	public bool CanUpload
	{
		get => m_canUpload;
		private set => Set(ref m_canUpload, value);
	}

	public bool CanConvertAndUpload
	{
		get => m_canConvertAndUpload;
		private set => Set(ref m_canConvertAndUpload, value);
	}

	/// <summary>
	/// The lookup is wrapped in a StreamMediaSource that becomes the row's model; the row starts
	/// with an empty Location, the placeholder name and IsResolving true. Only schedulerProvider is
	/// checked for null.
	/// </summary>
	public AssetMediaSyncViewModel(
		IMvvmManager mvvmManager,
		ISyncJobsRegistry syncJobsRegistry,
		IHyperManagerService hyperManagerService, 
		IDispatcher dispatcher,
	    IAssetLookup asset,
	    ISchedulerProvider schedulerProvider,
	    IAssetViewModelSharedCommands assetViewModelSharedCommands,
	    IAssetManager assetManager) 
		: base(new StreamMediaSource(asset), dispatcher)
	{
		_assetViewModelSharedCommands = assetViewModelSharedCommands;
		_assetManager = assetManager;
		_syncJobsRegistry = syncJobsRegistry;
		_hyperManagerService = hyperManagerService;
		_dispatcher = dispatcher;
		_schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));

		Location = Location.Empty;
		Name = Resolving;
		IsResolving = true;


		StartDownloadCommand = mvvmManager.CreateCommand(DoStartDownload, CanStartDownload);
		StopDownloadCommand = mvvmManager.CreateCommand(DoStopDownload, CanStopDownload);
		// These commands can run only once LoadAssetViewModel has set CanUpload or
		// CanConvertAndUpload; until then both flags are false.
		UploadAssetCommand = new AsyncCommand(() => _assetViewModelSharedCommands.UploadAsync(AssetViewModel), () => CanUpload);
		ConvertAndUploadAssetCommand = new AsyncCommand(() => _assetViewModelSharedCommands.ConvertAndUploadAsync(AssetViewModel), () => CanConvertAndUpload);

		// The tuple itself is ignored; any change to these three properties just re-queries the
		// start and stop commands on the main thread.
		this.WhenAnyValue(vm => vm.MediaSyncState, vm => vm.IsLive, vm => vm.IsResolving)
			.ObserveOnMainThread(_schedulerProvider)
			.Subscribe(OnDownloadStateChanged)
			.DisposeWith(_disposables);
	}

	/// <summary>
	/// Raises IsOriginalOrImporting first, applies the repository's stored info when present, then
	/// resolves the map and recomputes size and state.
	/// </summary>
	private async Task Update(IAssetLookup assetInfo)
	{
		RaisePropertyChanged(nameof(IsOriginalOrImporting));
		var info = _hyperManagerService.Repository.Get(assetInfo);
		if (info != null)
		{
			ApplyLocalMediaState(info);
		}
		var hyperAssetMap = await _hyperManagerService.ResolveOneAsync(GetAssetInfo()).ConfigureAwait(false);
		if (hyperAssetMap != null)
		{
			_localCacheAssetInfo = hyperAssetMap.LocalCacheValue;
			_localPermanentAssetInfo = hyperAssetMap.LocalPermanentValue;
			_remoteAssetInfo = hyperAssetMap.RemoteValue;
			// Both local items are dereferenced here; with a cache size of 200 and a permanent
			// size of 800, 800 is offered to UpdateSizeOnDisk.
			UpdateSizeOnDisk( Math.Max(_localCacheAssetInfo.SizeOnDisk, _localPermanentAssetInfo.SizeOnDisk));
			ResolveMediaState();
		}
	}
	private void UpdateLocal(MediaAssetInfoStateNotification state)
	{
		// A loaded asset view model's live flag wins over the notification's file status.
		IsLive = AssetViewModel?.IsLiveAsset ?? state.State.FileStatus == AssetFileStatus.Live;
		Unresolved = state.State.Unresolved;
		LastModifiedDate = state.State.LastModifiedDate;
	    SetName( state.State.Name );
    }

	public async Task Initialize()
	{
	    var lookup = GetAssetInfo(); 
	    // The view model is loaded first, so later IsLive updates can use its IsLiveAsset.
	    await LoadAssetViewModel(lookup.AssetID).ConfigureAwait(false);
        var hyperAssetMap = _hyperManagerService.TryGetCachedHyperAssetMapEx(lookup.AssetID); 
        if (hyperAssetMap == null) 
        {
            // Force resolving the assets 
            await _hyperManagerService
	            .ResolveOneAsync(lookup)
	            .ConfigureAwait(false); 
            
            // The cache is read again after the forced resolve; if there is still no map, the row
            // keeps its resolving state and nothing is subscribed.
            hyperAssetMap = _hyperManagerService.TryGetCachedHyperAssetMapEx(lookup.AssetID);
        }

        if (hyperAssetMap == null) 
        {
            return;
        }

        _localCacheAssetInfo = hyperAssetMap.LocalCacheValue;
        _localPermanentAssetInfo = hyperAssetMap.LocalPermanentValue;
        _remoteAssetInfo = hyperAssetMap.RemoteValue;
        // The caller resolves off the UI thread, so the size and state update go to the dispatcher.
        _dispatcher.BeginInvoke(() =>
        {
            UpdateSizeOnDisk( Math.Max(_localCacheAssetInfo.SizeOnDisk, _localPermanentAssetInfo.SizeOnDisk));
            ResolveMediaState();
        });

        // Each stream stores its item at once on the calling thread, then queues the size and
        // state update; only that item's size is offered, and UpdateSizeOnDisk keeps the largest
        // seen.
        hyperAssetMap .LocalCache .Subscribe(l =>
            {
                _localCacheAssetInfo = l;
                _dispatcher.BeginInvoke(() =>
                {
                    UpdateSizeOnDisk(l.SizeOnDisk); 
                    ResolveMediaState();
                });
            })
            .DisposeWith(_disposables);

        hyperAssetMap
            .LocalPermanent
            .Subscribe(l =>
            {
                _localPermanentAssetInfo = l;
                _dispatcher.BeginInvoke(() =>
                {
                    UpdateSizeOnDisk(l.SizeOnDisk); 
                    ResolveMediaState();
                });
            })
            .DisposeWith(_disposables);

        hyperAssetMap
            .Remote
            .Subscribe(r =>
            {
                _remoteAssetInfo = r;
                _dispatcher.BeginInvoke(() =>
                {
                    UpdateSizeOnDisk(r.SizeOnDisk); 
                    ResolveMediaState();
                });
            })
            .DisposeWith(_disposables);
    }

    /// <summary>
    /// The asset's view model from the asset manager: the upload cell shows its operations, and its
    /// Upload and Convert and Upload follow the shared asset commands' rules for it.
    /// </summary>
    private async Task LoadAssetViewModel(string assetId)
    {
	    var assetViewModel = await _assetManager.LoadAsync(assetId).ConfigureAwait(false);
	    // A null result or the same instance returns early, so the existing subscriptions are not
	    // rebuilt.
	    if (assetViewModel == null || assetViewModel == AssetViewModel)
	    {
		    return;
	    }

	    // The manager's reload makes new view models of its assets: the row follows the current one.
	    AssetViewModel = assetViewModel;
	    // Setting this disposes the subscriptions made for the previous view model.
	    _assetViewModelSubscriptions.Disposable = new CompositeDisposable(
		    assetViewModel.WhenAnyValue(a => a.LocalStatus)
			    .Subscribe(_ => RaisePropertyChanged(nameof(IsOriginalOrImporting))),
		    _assetViewModelSharedCommands.CanExecuteForAll(new[] { assetViewModel }, AssetViewModelBulkCanExecute.Upload)
			    .CombineLatest(_assetViewModelSharedCommands.CanExecuteForAll(new[] { assetViewModel }, AssetViewModelBulkCanExecute.ConvertAndUpload))
			    .ObserveOnMainThread(_schedulerProvider)
			    .Subscribe(can =>
			    {
				    CanUpload = can.First;
				    CanConvertAndUpload = can.Second;
				    // Commands are invalidated only after both flags are set, so their can-execute
				    // checks see matching values.
				    this.InvalidateCommands(UploadAssetCommand, ConvertAndUploadAssetCommand);
			    }));
    }

    /// <summary>
    /// The permanent item counts as local if it has an instance or an original video, but a cache
    /// item with an instance overrides it. The remote item is preferred for deciding whether
    /// resolving is over. IsResolving is only ever set false here, never back to true.
    /// </summary>
    public void ResolveMediaState()
    {
	    IHyperAssetMapItem local = null;
	    if (_localPermanentAssetInfo != null)
	    {
		    if (_localPermanentAssetInfo.HasInstance || _localPermanentAssetInfo.IsOriginalVideoPresent)
		    {
			    local = _localPermanentAssetInfo;
		    }
	    }
	    if (_localCacheAssetInfo?.HasInstance == true) 
	    {
		    local = _localCacheAssetInfo;
	    }
	    var current = _remoteAssetInfo?.HasInstance == true ? _remoteAssetInfo : local;
	    if (current?.HasInstance == true)
	    {
		    IsResolving = false;
	    }

	    // UpdateLocation gets the chosen local item and the remote item, not the combined choice.
	    UpdateLocation(local, _remoteAssetInfo);
    }
    internal void UpdateLocation(IHyperAssetMapItem local, IHyperAssetMapItem remote)
    {
	    // Conditions are checked in order. A full local instance without an original video plus a
	    // full remote instance gives "My Computer | Cloud", 100 and Done. Remote only gives
	    // "Cloud" and leaves progress and state unchanged. An original video gives a link to its
	    // path. Otherwise Location is unchanged.
	    bool onLocal = local?.IsFullInstance == true;
        bool onRemote = remote?.IsFullInstance == true;
        if (onLocal && onRemote && local?.IsOriginalVideoPresent != true)
        {
		    Location = Location.Info("My Computer | Cloud");
		    DownloadProgress = 100;
		    MediaSyncState = MediaSyncJobState.Done;
        }
        else if (onLocal && local?.IsOriginalVideoPresent != true)
        {
		    Location = Location.Info("My Computer");
		    DownloadProgress = 100;
		    MediaSyncState = MediaSyncJobState.Done;
        }
        else if (onRemote)
        {
            Location = Location.Info("Cloud");
        }
        else if (local?.IsOriginalVideoPresent == true)
        {
            Location = Location.Link("Original Video", local.OriginalVideoPath);
        }
        // Queued on the dispatcher whatever thread called this method.
        _dispatcher.BeginInvoke(InvalidateDownloadCommands);
    }

    /// <summary>
    /// A null asset is ignored. Passing cleanUp true lets the asset's name replace a name already
    /// set, not only the placeholder.
    /// </summary>
    public void ApplyDataModel(LanvaLix.Assets.Asset asset)
	{
		if (asset == null)
		{
			return;
		}
		_dispatcher.BeginInvoke(() =>
		{
			
			SetName(asset.Name, true);

			// "Not Shared" is shown only when no location has been set, the asset is unresolved
			// and the asset is not marked for upload.
			if( Location.IsEmpty && Unresolved && !asset.Upload )
			{
				Location = Location.Info("Not Shared");
			}
			LastModifiedDate = asset.Updated;
			UpdateSizeOnDisk(asset.SizeOnDisk);
		});
	}

    public void ApplyFullGameEncodingModel(Pelberia.Data.Entities.FullGameEncodingInfo info)
    {
	    if (info == null)
	    {
		    return;
	    }

	    _dispatcher .BeginInvoke(() =>
		        {
			        // Without cleanUp, this title replaces only the placeholder name.
			        SetName(info.Title);
			        LastModifiedDate = info.Date;
		        }
	        );
    }
    public void ApplyLocalMediaState(IAssetInfo assetInfo)
	{
		// A null assetInfo gives the default date and false for both flags, and SetName(null)
		// keeps the current name.
		_dispatcher.BeginInvoke(()
		=>
		 {
			LastModifiedDate = assetInfo?.LastModifiedDate ?? default;
		    IsLive = AssetViewModel?.IsLiveAsset ?? assetInfo?.IsLive ?? false;
			Unresolved = assetInfo?.Unresolved ?? false;
			SetName(assetInfo?.Name);
		});
	}

	private void SetName(string name, bool cleanUp = false)
	{
		// A name replaces the current one when the current one is the placeholder and the new name
		// is non-empty or cleanUp is set, or when cleanUp is set and the name is non-empty. With
		// name "Match", Unresolved true and IsLive false the result is "Match [Cannot resolve]".
		// When the asset is not unresolved it is "Match " with a trailing space.
		var isUnresolvedAsset = Unresolved && !IsLive;
		if (Name == Resolving && (!string.IsNullOrEmpty(name) || cleanUp) ||
		    cleanUp && !string.IsNullOrEmpty(name))
		{
			Name = $"{name} {(isUnresolvedAsset ? CannotResolve : string.Empty)}";
		}

		// Strips the suffix once the asset is live or no longer unresolved, so a name set earlier
		// loses its marker.
		if (Name.Contains(CannotResolve) && !isUnresolvedAsset)
		{
			Name = Name.Replace(CannotResolve, string.Empty);
		}

		if (Name.Contains(CannotResolve) && !isUnresolvedAsset)
		{
			Name = Name.Replace(CannotResolve, string.Empty);
		}
    }
    public override string ToString()
	{
		// Name and asset id joined by a semicolon.
		return Name + ";" + AssetID;
	}
    
    public void Dispose()
    {
	    // Ends the command and stream subscriptions, then those of the current asset view model.
	    _disposables.Dispose();
	    _assetViewModelSubscriptions.Dispose();
    }

	/// <summary>
	/// Returns null if the model is not a StreamMediaSource.
	/// </summary>
	public IStreamMediaSource GetMediaSource() => GetModel() as StreamMediaSource;


	public IEnumerable<TrimmingBase> GetTrimmings()
	{
		// Trimming is not supported: no trimmings are listed, SetTrimming refuses, and every
		// playback time is 0.
		return Enumerable.Empty<TrimmingBase>();
	}

	public bool SetTrimming(TrimmingBase trimming, double? sourceLength)
	{
		return false;
	}
	public ulong GetPlaybackStartTime() => 0;

	public ulong GetPlaybackEndTime() => 0;
	public ulong GetPlaybackRangeStartTime() => 0;
	public ulong GetPlaybackRangeEndTime() => 0;

	/// <summary>
	/// Start is allowed once resolving is over and no job is pending or in progress; stop needs the
	/// opposite job state, also after resolving.
	/// </summary>
	private bool CanStartDownload() => !IsResolving && MediaSyncState != MediaSyncJobState.Pending && MediaSyncState != MediaSyncJobState.InProgress;
	private void DoStartDownload()
	{
		// The request wraps this row; the registry cancels by the same row in DoStopDownload.
		_syncJobsRegistry.ScheduleSyncJob(new MediaSyncRequest(this));
	}
	private bool CanStopDownload() => !IsResolving && MediaSyncState is MediaSyncJobState.Pending or MediaSyncJobState.InProgress;
	private void DoStopDownload()
	{
		_syncJobsRegistry.CancelSyncJob(this);
	}

	protected override async void OnDownloadComplete()
    {
        try
		{
			// After a download the asset is resolved again with true as the second argument, and
			// the location is rebuilt from the cache and remote items only. Exceptions are written
			// to the console and rethrown.
			var x = await _hyperManagerService
				.ResolveOneAsync(GetAssetInfo(), true);
			if (x != null)
			{
				UpdateLocation(x.LocalCacheValue, x.RemoteValue);
			}

		} catch( Exception ex)
		{
			Console.WriteLine(ex);
			throw;
		}
    }

    /// <summary>
    /// Builds a snapshot from the current properties; before any name arrives it carries the
    /// placeholder name.
    /// </summary>
    public AssetInfo GetAssetInfo() => new(AssetID, Name, LastModifiedDate, IsLive, Duration, Unresolved, SizeOnDisk);

    private void OnDownloadStateChanged(
		(MediaSyncJobState MediaSyncState0, bool IsLive0, bool IsResolving0) state)
	{

		// Called through the constructor's subscription on the main thread;
		// InvalidateDownloadCommands does the same for UpdateLocation through the dispatcher.
		this.InvalidateCommands(StartDownloadCommand, StopDownloadCommand);
	}

	private void InvalidateDownloadCommands()
	{

		this.InvalidateCommands(StartDownloadCommand, StopDownloadCommand);
	}
}
