using System.Reactive.Disposables;
using Pelberia.Client.Media;
using Pelberia.SourceManager.VMS.Services.Jobs;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

/// <summary>
/// A job the asset operations monitor follows: the job, its observable wrapper, and the
/// subscriptions made on it, all released by Dispose.
/// </summary>
public sealed class AssetJobData : IDisposable
{
    public AssetJobData(MediaSyncJob job)
    {
        ReactiveJob = new ReactiveMediaSyncJob(job);
        CleanUp.Add(ReactiveJob);
    }

    public MediaSyncJob Job => ReactiveJob.Job;

    public ReactiveMediaSyncJob ReactiveJob { get; }

    public CompositeDisposable CleanUp { get; } = new();

    public void Dispose() => CleanUp.Dispose();
}
