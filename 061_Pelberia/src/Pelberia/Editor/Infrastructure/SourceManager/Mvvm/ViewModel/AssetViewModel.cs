using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using DynamicData;
using DynamicData.Binding;
using System.Reactive.Linq;
using LanvaLix.Assets;
using ReactiveUI;
using Serilog;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Asset = LanvaLix.Assets.Asset;

/// <summary>
/// One video asset of the source manager: its record, where its copies are, what is being done
/// with it now (State) and the log of what was done with it (the operations monitor's events).
/// </summary>
public class AssetViewModel : ReactiveObject, IDisposable
{
    private AssetProcessingState _state;
    private string? _error;
    private string _name;
    private ReactiveHyperAssetMap? _assetMap;
    private bool _isLiveAsset;
    private bool _isPlaying;
    private readonly ObservableAsPropertyHelper<AssetProcessingState> _operationState;
    private readonly IDisposable? _operations;
    private readonly IDisposable _jobError;

    public AssetViewModel(Asset model, IAssetOperationsMonitor assetOperationsMonitor, IAssetOperationViewModelFactory? assetOperationViewModelFactory = null)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
        AssetOperationsMonitor = assetOperationsMonitor ?? throw new ArgumentNullException(nameof(assetOperationsMonitor));
        _name = model.Name;
        _operationState = assetOperationsMonitor.AssetProcessingStateObservable.ToProperty(this, x => x.OperationState);
        this.WhenAnyValue(x => x.OperationState).Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(IsIdle));
            this.RaisePropertyChanged(nameof(Location));
        });
        this.WhenAnyValue(x => x.AssetMap!.LocalPermanent, x => x.AssetMap!.LocalCache, x => x.AssetMap!.Remote)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(Location)));
        // A job of the asset that failed (an upload refused) leaves its message in Error while the monitor's state is Error.
        _jobError = assetOperationsMonitor.AssetProcessingStateObservable
            .CombineLatest(assetOperationsMonitor.AssetProcessingErrorObservable, (state, error) => state == AssetProcessingState.Error ? error : null)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(error => Error = error);
        if (assetOperationViewModelFactory != null)
        {
            _operations = assetOperationsMonitor.ConnectJobs()
                .Transform(data => assetOperationViewModelFactory.Create(data.Job, this))
                .DisposeMany()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(CurrentOperation)
                .Subscribe();
        }
    }

    /// <summary>
    /// The jobs the asset's operations monitor holds, one operation each (a running capture with
    /// its Stop, Pause and Resume); the asset lists show them while the asset is not idle.
    /// </summary>
    public ObservableCollectionExtended<AssetOperationViewModel> CurrentOperation { get; } = new();

    public Asset Model { get; }

    public string AssetId => Model.AssetId;

    public IAssetOperationsMonitor AssetOperationsMonitor { get; }

    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value);
    }

    public DateTime Date => Model.Created;

    public RecordingSource Source => Model.Source;

    /// <summary>
    /// Read from the record, so an update applied to Model shows once this is re-announced.
    /// </summary>
    public long SizeOnDisk => Model.SizeOnDisk;

    public bool IsLiveAsset
    {
        get => _isLiveAsset;
        set => this.RaiseAndSetIfChanged(ref _isLiveAsset, value);
    }

    /// <summary>
    /// True while the media player plays this asset.
    /// </summary>
    public bool IsPlaying
    {
        get => _isPlaying;
        set => this.RaiseAndSetIfChanged(ref _isPlaying, value);
    }

    /// <summary>
    /// The assigned game as "away@home"; null without a game or its two teams.
    /// </summary>
    public string? GameDescription => Model.Game is { AwayTeam: not null, HomeTeam: not null } game
        ? $"{game.AwayTeam.Name}@{game.HomeTeam.Name}"
        : null;

    public AssetProcessingState State
    {
        get => _state;
        set
        {
            this.RaiseAndSetIfChanged(ref _state, value);
            this.RaisePropertyChanged(nameof(LocalStatus));
            this.RaisePropertyChanged(nameof(Location));
        }
    }

    /// <summary>
    /// The message of the last failed operation or job; cleared when an operation starts.
    /// </summary>
    public string? Error
    {
        get => _error;
        private set => this.RaiseAndSetIfChanged(ref _error, value);
    }

    public ReactiveHyperAssetMap? AssetMap
    {
        get => _assetMap;
        set
        {
            var old = _assetMap;
            this.RaiseAndSetIfChanged(ref _assetMap, value);
            this.RaisePropertyChanged(nameof(IsPresentOnRemote));
            this.RaisePropertyChanged(nameof(LocalStatus));
            if (!ReferenceEquals(old, value))
            {
                old?.Dispose();
            }
        }
    }

    /// <summary>
    /// True when the asset map shows a remote copy; false before the asset is resolved.
    /// </summary>
    public bool IsPresentOnRemote => AssetMap?.Remote?.HasInstance == true;

    /// <summary>
    /// Where the media stands on this machine: importing while an import is scheduled or runs; else
    /// the permanent copy (complete or partial), the original video alone, then the cache copy.
    /// </summary>
    public LocalAssetStatus LocalStatus
    {
        get
        {
            if (State is AssetProcessingState.ScheduledImport or AssetProcessingState.Importing)
            {
                return LocalAssetStatus.Importing;
            }

            var permanent = AssetMap?.LocalPermanent;
            var cache = AssetMap?.LocalCache;
            if (permanent?.IsFullInstance == true) return LocalAssetStatus.Complete;
            if (permanent?.HasInstance == true) return LocalAssetStatus.Partial;
            if (permanent?.IsOriginalVideoPresent == true) return LocalAssetStatus.OriginalVideo;
            if (cache?.IsFullInstance == true) return LocalAssetStatus.CompleteCache;
            if (cache?.HasInstance == true) return LocalAssetStatus.PartialCache;
            return LocalAssetStatus.NotAvailable;
        }
    }

    /// <summary>
    /// What the asset's jobs do now (its operations monitor's state): an import, upload or download
    /// runs unless it is None or Error.
    /// </summary>
    public AssetProcessingState OperationState => _operationState.Value;

    public bool IsIdle => OperationState is AssetProcessingState.None or AssetProcessingState.Error;

    /// <summary>
    /// The original video's path while the permanent copy links one, else where the copies are (as
    /// the media list names them); checking while the asset is resolved or saved, with an error
    /// once an operation or a job of the asset failed.
    /// </summary>
    public AssetLocation Location
    {
        get
        {
            var original = AssetMap?.LocalPermanent?.IsOriginalVideoPresent == true ? AssetMap.LocalPermanent.OriginalVideoPath : null;
            var onLocal = LocalStatus is LocalAssetStatus.Complete or LocalAssetStatus.CompleteCache;
            var onRemote = AssetMap?.Remote?.IsFullInstance == true;
            var path = original ?? (onLocal && onRemote ? "My Computer | Cloud" : onLocal ? "My Computer" : onRemote ? "Cloud" : null);
            var hasError = State == AssetProcessingState.Error || OperationState == AssetProcessingState.Error;
            return new AssetLocation(path, original != null && File.Exists(original),
                State is AssetProcessingState.Resolving or AssetProcessingState.ScheduledResolving or AssetProcessingState.Saving,
                hasError, hasError ? LocationStatus.UnknownError : State == AssetProcessingState.Saving ? LocationStatus.Finalizing : LocationStatus.Ok);
        }
    }

    /// <summary>
    /// Runs the work with State set to the given state, then back to None; a failure sets State to
    /// Error, keeps its message in Error, and is thrown on to the caller.
    /// </summary>
    public async Task Process(AssetProcessingState state, Func<Task> work)
    {
        Error = null;
        State = state;
        try
        {
            await work().ConfigureAwait(false);
            State = AssetProcessingState.None;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Asset {AssetId} failed while {State}", AssetId, state);
            Error = ex.Message;
            State = AssetProcessingState.Error;
            throw;
        }
    }

    /// <summary>
    /// Appends a message to the asset's event history and to the monitor's event list.
    /// </summary>
    public Task AddEvent(string message)
    {
        Model.EventHistory = (Model.EventHistory ?? Enumerable.Empty<string>()).Append(message).ToList();
        AssetOperationsMonitor.NotifyEventAdded(message);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Replaces the monitor's event list with the given history (none when null).
    /// </summary>
    public void UpdateEvents(IEnumerable<string>? events)
        => AssetOperationsMonitor.LoadEvents(events ?? Enumerable.Empty<string>());

    /// <summary>
    /// The operations monitor is shared by every view model of the asset and outlives this one.
    /// </summary>
    public void Dispose()
    {
        _assetMap?.Dispose();
        _operationState.Dispose();
        _jobError.Dispose();
        _operations?.Dispose();
    }
}
