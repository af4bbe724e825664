/*
 * Wraps a MediaSyncJob and republishes its Progress and State as observables. Each BehaviorSubject
 * is seeded from the job's current value, so a new subscriber gets that value at once. IsRunning
 * is derived from State through IsJobRunning. Dispose ends both job subscriptions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using Pelberia.Client.Media;

namespace Pelberia.SourceManager.VMS.Services.Jobs;

public class ReactiveMediaSyncJob : ReactiveObject, IDisposable
{
    private readonly BehaviorSubject<int> _progress;
    private readonly BehaviorSubject<bool> _isRunning;
    private readonly BehaviorSubject<MediaSyncJobState> _state;
    private readonly CompositeDisposable _cleanUp = new();

    public ReactiveMediaSyncJob(MediaSyncJob job)
    {
        Job = job ?? throw new ArgumentNullException(nameof(job));
        _progress = new BehaviorSubject<int>(Job.Progress);
        _isRunning = new BehaviorSubject<bool>(job.State.IsJobRunning());
        _state = new BehaviorSubject<MediaSyncJobState>(job.State);
        
        var d = job.WhenAnyValue(vm => vm.Progress)
            .Subscribe(p => _progress.OnNext(p));
        _cleanUp.Add(d);
        
        // IsRunning is pushed before State, so IsRunning subscribers see each change first.
        d = job.WhenAnyValue(vm => vm.State)
            .Subscribe(s =>
            {
                _isRunning.OnNext(s.IsJobRunning());
                _state.OnNext(s);
            });
        _cleanUp.Add(d);
    }

    /// <summary>
    /// AsObservable hides the subject, so callers can read values but cannot push them.
    /// </summary>
    public IObservable<int> Progress => _progress.AsObservable();

    public IObservable<bool> IsRunning => _isRunning.AsObservable();
    
    public IObservable<MediaSyncJobState> State => _state.AsObservable();

    public MediaSyncJob Job { get; }

    public void Dispose() => _cleanUp.Dispose();
}
