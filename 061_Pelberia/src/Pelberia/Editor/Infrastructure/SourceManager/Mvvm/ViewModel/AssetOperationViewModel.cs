using Pelberia.Client.Media;
using Pelberia.SourceManager.VMS.Services.Jobs;
using ReactiveUI;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

/// <summary>
/// One transfer job (capture, import, upload, download) of an asset as the asset list shows it:
/// what it is, its progress and its state, following the job's changes.
/// </summary>
public sealed class AssetOperationViewModel : ReactiveObject, IDisposable
{
    private readonly ReactiveMediaSyncJob _reactiveJob;
    private readonly ObservableAsPropertyHelper<int> _progress;
    private readonly ObservableAsPropertyHelper<MediaSyncJobState> _state;

    public AssetOperationViewModel(MediaSyncJob job, AssetViewModel asset)
    {
        Asset = asset ?? throw new ArgumentNullException(nameof(asset));
        _reactiveJob = new ReactiveMediaSyncJob(job);
        _progress = _reactiveJob.Progress.ToProperty(this, x => x.Progress);
        _state = _reactiveJob.State.ToProperty(this, x => x.State);
    }

    public MediaSyncJob Job => _reactiveJob.Job;

    public AssetViewModel Asset { get; }

    public string Description => Job.Description;

    public int Progress => _progress.Value;

    public MediaSyncJobState State => _state.Value;

    public void Dispose()
    {
        _progress.Dispose();
        _state.Dispose();
        _reactiveJob.Dispose();
    }
}
