/*
 * Tracks one sync job's lifecycle: state and progress are reactive properties, and a subscription
 * forwards each state change to OnStateChanged. Workers ask ShouldStart, ShouldRetry,
 * ShouldCleanup and ShouldRevert what to do next. SetError spends a retry budget and lowers
 * priority before falling to Failed, while Cancel either marks an unstarted job canceled or
 * signals the token of a running or errored one. Dispose tears down the subscription and the token
 * source together.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Serilog;
using Pelberia.Data.Web;

namespace Pelberia.Client.Media;

[DebuggerDisplay("[{" + nameof(State) + "} {" + nameof(Progress) + "}% Type: {" + nameof(Type) + "}] ")]
public class MediaSyncJob : ReactiveObject, IPropertyBagProvider, IDisposable
{
    private readonly Guid _id;
    private static readonly TimeSpan DefaultRetryInterval = TimeSpan.FromSeconds(10);
    private readonly CancellationTokenSource _cancellationToken;
    /// <summary>
    /// Set by Cancel with revert and cleared only by SetReverted; while set, ShouldRetry and
    /// ShouldCleanup return false.
    /// </summary>
    private bool _toRevert;

    private MediaSyncJobState _state;
    private int _progress;

    public event Action<MediaSyncJobState>? OnStateChanged;
    public event EventHandler? Disposing;

    public Guid Id => _id;
    public virtual string Description { get; } = "";
    public CompositeDisposable Subscriptions { get; } = new();

    /// <summary>
    /// Job priority
    /// </summary>
    public SyncJobPriority Priority { get; set; } = SyncJobPriority.Normal;

    /// <summary>
    /// Job properties
    /// </summary>
    public PropertyBag Properties { get; } = new();

    protected virtual bool CanStartWithDependencies => true;
    protected virtual bool CanStartWhenOffline => false;

    public MediaSyncJobState State
    {
        get => _state;
        set => this.RaiseAndSetIfChanged(ref _state, value);
    }

    public int Progress
    {
        get => _progress;
        set => this.RaiseAndSetIfChanged(ref _progress, value);
    }

    public MediaSyncJobType Type { get; init; }
    public string? Error { get; internal set; }
    public string? CancelReasoning { get; private set; }

    private DateTime RetryAt { get; set; }
    private uint RetriesLeft { get; set; } = 3;

    /// <summary>
    /// Taken once from its source, so a job disposed while the sync service still holds it (a live
    /// capture's job, which the capture disposes when it ends) still answers its token.
    /// </summary>
    internal CancellationToken CancellationToken { get; }

    private ILogger Logger { get; }

    public MediaSyncJob(Guid? id = null)
    {
        _id = id ?? Guid.NewGuid();
        Logger = Log.ForContext("MediaSyncJobId", _id);
        // The source joins Subscriptions, so Dispose releases it along with the state
        // subscription.
        _cancellationToken = new CancellationTokenSource().DisposeWith(Subscriptions);
        CancellationToken = _cancellationToken.Token;
        // WhenAnyValue emits the current state on subscribe; Skip(1) drops that so OnStateChanged
        // fires only on later changes, and RaiseAndSetIfChanged already filters out writes of an
        // equal value.
        this.WhenAnyValue(x => x.State).Skip(1).Subscribe(_ =>
        {
            OnStateChanged?.Invoke(State);
        }).DisposeWith(Subscriptions);
    }

    public virtual string[] CacheMediaPatterns { get; } = Array.Empty<string>();

    /// <summary>
    /// An Unknown or Pending job becomes Canceled; an InProgress or Error job keeps its state and
    /// only has its token canceled; other states only record the reason and revert flag. A false
    /// revert never clears an earlier request.
    /// </summary>
    public void Cancel(bool revert = false, string? reason = null)
    {
        CancelReasoning = reason;
        if (State is MediaSyncJobState.Unknown or MediaSyncJobState.Pending)
        {
            State = MediaSyncJobState.Canceled;
        }

        if (CancellationToken is { CanBeCanceled: true } &&
            State is MediaSyncJobState.InProgress or MediaSyncJobState.Error)
        {
            _cancellationToken.Cancel(false);
        }

        if (revert)
        {
            _toRevert = true;
        }
    }

    public virtual int GetJobIdentifier()
    {
        return _id.GetHashCode();
    }

    public override string ToString()
    {
        return $"{State} {Progress}% Type: {Type}";
    }

    public void NoRetry()
    {
        RetriesLeft = 0;
    }

    /// <summary>
    /// Example: a Normal job failing for the first time becomes Error, retries after
    /// GetRetryInterval (ten seconds by default) and drops to Low; once RetriesLeft is zero it
    /// becomes Failed with RetryAt at DateTime.MaxValue.
    /// </summary>
    public void SetError(string message, Exception? exception = null)
    {
        Error = message;
        if (RetriesLeft > 0)
        {
            RetriesLeft--;
            Logger.Information(exception, "Job error - {Message} {Error}", message, exception?.Message ?? string.Empty);
            State = MediaSyncJobState.Error;
            RetryAt = DateTime.UtcNow.Add(GetRetryInterval());
            DecreasePriority();
            return;
        }

        Logger.Error(exception, "Job failed - {Message} {Error}", message, exception?.Message ?? string.Empty);
        RetryAt = DateTime.MaxValue;
        State = MediaSyncJobState.Failed;
    }

    internal void SetReverted()
    {
        _toRevert = false;
        State = MediaSyncJobState.Reverted;
    }

    /// <summary>
    /// True only when the state is Unknown or Pending, CanStartWithDependencies holds, and the job
    /// may start offline or the connection is up.
    /// </summary>
    internal bool ShouldStart(IOnline online)
    {
        // && binds tighter than ||, so Unknown (not yet run) alone passes and the dependency and online
        // checks apply only to Pending.
        return State is MediaSyncJobState.Unknown or MediaSyncJobState.Pending && CanStartWithDependencies &&
               (CanStartWhenOffline || online.IsConnected);
    }

    /// <summary>
    /// An errored job is retried once RetryAt has passed, unless its token was canceled or it waits
    /// for a revert; connectivity applies unless the job may run offline.
    /// </summary>
    internal bool ShouldRetry(IOnline online)
    {
        if (_toRevert)
        {
            return false;
        }

        return State == MediaSyncJobState.Error && RetryAt < DateTime.UtcNow &&
               !CancellationToken.IsCancellationRequested && (CanStartWhenOffline || online.IsConnected);
    }

    internal bool ShouldCleanup()
    {
        if (_toRevert)
        {
            return false;
        }

        // Error counts as finished once its token is canceled or its retry time is
        // DateTime.MaxValue; Canceled, Done, Failed and Reverted always do.
        return State is MediaSyncJobState.Error &&
               (RetryAt == DateTime.MaxValue || CancellationToken.IsCancellationRequested) ||
               State is MediaSyncJobState.Canceled or MediaSyncJobState.Done or MediaSyncJobState.Failed or MediaSyncJobState.Reverted;
    }

    /// <summary>
    /// Compares by the enum's underlying values, so this never lowers priority;
    /// DecreasePriority(toPriority) is the mirror and never raises it.
    /// </summary>
    public void ElevatePriority(SyncJobPriority toPriority)
    {
        if (Priority < toPriority)
        {
            Priority = toPriority;
        }
    }

    public void DecreasePriority(SyncJobPriority toPriority)
    {
        if (Priority > toPriority)
        {
            Priority = toPriority;
        }
    }

    /// <summary>
    /// Steps one level down per error, stopping at Low; an unlisted enum value throws.
    /// </summary>
    private void DecreasePriority()
    {
        switch (Priority)
        {
            case SyncJobPriority.Critical:
                Priority = SyncJobPriority.High;
                break;
            case SyncJobPriority.High:
                Priority = SyncJobPriority.Normal;
                break;
            case SyncJobPriority.Normal:
                Priority = SyncJobPriority.Low;
                break;
            case SyncJobPriority.Low:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    internal bool ShouldRevert()
    {
        return _toRevert;
    }

    protected virtual TimeSpan GetRetryInterval()
    {
        return DefaultRetryInterval;
    }

    public static MediaSyncJob CompletedJob()
    {
        return new MediaSyncJob { Progress = 100, State = MediaSyncJobState.Done };
    }

    public static MediaSyncJob FailedJob(string error)
    {
        return new MediaSyncJob { RetriesLeft = 0, Error = error, State = MediaSyncJobState.Failed };
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing is raised before Subscriptions is disposed, so handlers run while the
            // token source still exists.
            Disposing?.Invoke(this, EventArgs.Empty);
            Subscriptions.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
