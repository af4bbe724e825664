using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services.Jobs;
using ReactiveUI;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

/// <summary>
/// One transfer job (capture, import, upload, download) of an asset as the asset list shows it:
/// what it is, its progress and its state, following the job's changes; a capture is stopped,
/// paused and resumed through the live capture service, any other job is stopped by cancelling it.
/// </summary>
public sealed class AssetOperationViewModel : ReactiveObject, IDisposable
{
    private readonly ReactiveMediaSyncJob _reactiveJob;
    private readonly ObservableAsPropertyHelper<int> _progress;
    private readonly ObservableAsPropertyHelper<MediaSyncJobState> _state;
    private readonly CompositeDisposable _disposables = new();

    public AssetOperationViewModel(MediaSyncJob job, AssetViewModel asset, ILiveCaptureService? liveCapture = null)
    {
        Asset = asset ?? throw new ArgumentNullException(nameof(asset));
        _reactiveJob = new ReactiveMediaSyncJob(job);
        _progress = _reactiveJob.Progress.ToProperty(this, x => x.Progress);
        _state = _reactiveJob.State.ToProperty(this, x => x.State);
        this.WhenAnyValue(x => x.State).Subscribe(_ => this.RaisePropertyChanged(nameof(IsProcessing))).DisposeWith(_disposables);

        StopCommand = ReactiveCommand.CreateFromTask(() => job is LocalCaptureIngestionJob && liveCapture != null
            ? liveCapture.StopLiveCapture(asset.AssetId)
            : Task.Run(() => job.Cancel(reason: "Stopped by the user"))).DisposeWith(_disposables);
        PauseCaptureCommand = ReactiveCommand.CreateFromTask(() => liveCapture?.PauseLiveCapture(asset.AssetId) ?? Task.CompletedTask).DisposeWith(_disposables);
        ResumeCaptureCommand = ReactiveCommand.CreateFromTask(() => liveCapture?.ResumeLiveCapture(asset.AssetId) ?? Task.CompletedTask).DisposeWith(_disposables);
        if (job is LocalCaptureIngestionJob capture)
        {
            Observable.FromEventPattern<PauseEventArgs>(h => capture.PauseChanged += h, h => capture.PauseChanged -= h)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(IsCapturePaused)))
                .DisposeWith(_disposables);
        }
    }

    public MediaSyncJob Job => _reactiveJob.Job;

    public AssetViewModel Asset { get; }

    public string Description => Job.Description;

    /// <summary>What the job does, as its row names it.</summary>
    public string Name => Description;

    public int Progress => _progress.Value;

    public MediaSyncJobState State => _state.Value;

    /// <summary>The asset list shows a job's row while it is waiting or running.</summary>
    public bool IsProcessing => State is MediaSyncJobState.Pending or MediaSyncJobState.InProgress or MediaSyncJobState.Pausing or MediaSyncJobState.Finalizing;

    /// <summary>An upload shows its progress; a capture or any other job its spinner.</summary>
    public bool IsUploading => Job is UploadHyperMediaSyncJob;

    public bool IsPauseSupported => Job is LocalCaptureIngestionJob;

    public bool IsCapturePaused => Job is LocalCaptureIngestionJob { IsPaused: true };

    public ReactiveCommand<Unit, Unit> StopCommand { get; }

    public ReactiveCommand<Unit, Unit> PauseCaptureCommand { get; }

    public ReactiveCommand<Unit, Unit> ResumeCaptureCommand { get; }

    public void Dispose()
    {
        _disposables.Dispose();
        _progress.Dispose();
        _state.Dispose();
        _reactiveJob.Dispose();
    }
}
