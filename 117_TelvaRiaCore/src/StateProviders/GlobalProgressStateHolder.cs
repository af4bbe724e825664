/*
 * Combines progress messages from five channels into one busy flag and one message for the UI. The
 * constructor subscribes to each channel and tags it with an AppComponent. Each start, update or
 * end message is observed through ObserveOnUI and applied to a dictionary of running operations
 * keyed by operation id. IsInProgress, Message and the ProgressUpdated signal are then recomputed.
 * The per-component queries read the same dictionary.
 */
using static Pelberia.Helpers;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using TelvaRia.Model;
using TelvaRia.Model.Extensions;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public class GlobalProgressStateHolder : ReactiveObject, IGlobalProgressStateHolder, IDisposableParent
{
    private readonly CompositeDisposable _childDisposables = [];

    /// <summary>
    /// Maps an operation id to the component it was reported under and its latest message text.
    /// </summary>
    private readonly Dictionary<Guid, (AppComponent, string)> _operationsInProgress = [];

    private bool _isInProgress;
    private string _message;
    private ISubject<Unit> _progressUpdatedSubject;

    public GlobalProgressStateHolder(IGlobalProgressStateProvider globalProgressStateProvider)
    {
        // Logging in, restoring reports and generating playlists all count as TagEditor work.
        new[]
        {
            (AppComponent.TagEditor, globalProgressStateProvider.IsLoggingIn),
            (AppComponent.TagEditor, globalProgressStateProvider.IsRestoringReports),
            (AppComponent.TagEditor, globalProgressStateProvider.IsGeneratingPlaylist),
            (AppComponent.Taggger, globalProgressStateProvider.IsFetchingReports),
            (AppComponent.MultigameEditor, globalProgressStateProvider.IsFetchingMultigameData),
        }.DoNow(i =>
        {
            i.Item2.AsObservable(this)
                .ObserveOnUI()
                .SafeSubscribe(args => { OnIsInProgressChanged(args, i.Item1); })
                .DisposeWith(this);
        });
    }

    public bool IsInProgress
    {
        get => _isInProgress;
        private set => this.RaiseAndSetIfChanged(ref _isInProgress, value);
    }

    public string Message
    {
        get => _message;
        private set => this.RaiseAndSetIfChanged(ref _message, value);
    }

    /// <summary>
    /// The subject is created on first read. Until then, UpdateProgressProps skips the
    /// notification, and earlier changes are not delivered to later subscribers.
    /// </summary>
    public IObservable<Unit> ProgressUpdated => _progressUpdatedSubject ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);

    public void Dispose()
    {
        _childDisposables.Dispose();
    }

    public void AddChildDisposable(IDisposable disposable)
    {
        _childDisposables.Add(disposable);
    }

    /// <summary>
    /// An operation matches if its component shares any flag with the argument, so a combined mask
    /// checks several components at once.
    /// </summary>
    public bool GetIsInProgress(AppComponent component)
    {
        return _operationsInProgress
            .Where(o => o.Value.Item1.IsAnyFlagSet(component))
            .Any();
    }

    public string GetProgressMessage(AppComponent component)
    {
        // With nothing running the result is null. With operations running but none matching the
        // component, it is an empty string.
        if (_operationsInProgress.Count == 0)
            return null;

        // Blank messages are dropped and duplicates merged. Sorting makes the text independent of
        // arrival order, so "Saving" and "Loading" come out as "Loading", then "Saving", on
        // separate lines.
        var distinctMessages = _operationsInProgress
            .Where(o => o.Value.Item1.IsAnyFlagSet(component))
            .Select(kvp => kvp.Value.Item2)
            .Where(message => !string.IsNullOrWhiteSpace(message))
            .Distinct()
            .OrderBy(m => m);

        return string.Join(Environment.NewLine, distinctMessages);
    }

    private void OnIsInProgressChanged(ProgressMessageBase args, AppComponent component)
    {
        switch (args)
        {
            case StartProgressMessage start:
                // Dictionary.Add throws if a second start arrives for an id that is still running.
                _operationsInProgress.Add(start.OperationId, (component, start.Message));
                break;

            case UpdateProgressMessage update:
                // An update for an id that never started or has already ended is ignored rather
                // than recreating the operation.
                if (_operationsInProgress.ContainsKey(update.OperationId))
                    _operationsInProgress[update.OperationId] = (component, update.Message);

                break;

            case EndProgressMessage end:
                // Removing an unknown id is a no-op, so repeated end messages are harmless.
                _operationsInProgress.Remove(end.OperationId);
                break;
        }

        UpdateProgressProps();
    }

    private void UpdateProgressProps()
    {
        // The mask covers all three components used in the constructor, so the global flag and
        // message reflect every subscribed channel.
        const AppComponent component = AppComponent.Taggger | AppComponent.MultigameEditor | AppComponent.TagEditor;

        IsInProgress = GetIsInProgress(component);
        Message = GetProgressMessage(component);

        _progressUpdatedSubject?.OnNext(Unit.Default);
    }
}
