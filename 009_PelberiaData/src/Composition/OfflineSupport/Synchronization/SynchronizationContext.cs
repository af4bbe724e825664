/*
 * Tracks one sync run: a unique id, a cancellation token for steps, and a task that ends with the
 * run's duration or as cancelled. Completing the run also cancels the token. The token is also
 * cancelled when the user stops being authenticated. Dispose cancels the run, releases the token
 * source and unhooks the user-context event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Local;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public class SynchronizationContext : IDisposable
{
    /// <summary>
    /// It is shared by all instances, so each context gets a distinct number: the comment "sync"
    /// with counter value 7 gives the id "sync_7".
    /// </summary>
    private static long _contextsCounter = 0;

    private CancellationTokenSource _cancellationSource = new CancellationTokenSource();
    private readonly TaskCompletionSource<TimeSpan> _tcs;
    private readonly DateTime _startedAt;

    public IUserContext UserContext { get; }
    public string Id { get; }

    /// <summary>
    /// Once Dispose nulls the source, this returns CancellationToken.None, a token that never
    /// cancels.
    /// </summary>
    public CancellationToken Cancellation => _cancellationSource?.Token ?? CancellationToken.None;

    public bool IsCompleted => _tcs.Task.IsCompleted;

    public SynchronizationContext(string comment, IUserContext userContext)
    {
        UserContext = userContext;
        
        var globalId = Interlocked.Increment(ref _contextsCounter);
        
        Id = $"{comment}_{globalId}";
        _startedAt = DateTime.Now;
        _tcs = new TaskCompletionSource<TimeSpan>();
        
        UserContext.Changed += OnUserContextOnChanged;
    }

    private void OnUserContextOnChanged()
    {
        if (!UserContext.IsAuthenticated)
        {
            _cancellationSource?.Cancel(false);
        }
    }

    public void MarkAsCompleted()
    {
        var endedAt = DateTime.Now;
        var takes = endedAt - _startedAt;
        // Only the first outcome sticks; a run marked 5 s after construction resolves with
        // 00:00:05, and later calls leave that value.
        _tcs.TrySetResult(takes);
        try
        {
            _cancellationSource?.Cancel(throwOnFirstException: false);
        }
        catch (ObjectDisposedException e)
        {
            Serilog.Log.Logger.Warning(e, "Cannot Cancel due to already disposed CancellationTokenSource");
        }
    }

    public void Cancel()
    {
        // The task is left as is if it already has a result, but the token is still cancelled.
        _tcs.TrySetCanceled();
        _cancellationSource?.Cancel(true);
    }
    
    public Task<TimeSpan> GetAwaiter() => _tcs.Task;

    public void Dispose()
    {
        Cancel();
        // The field is nulled after disposal, so later calls go through the null checks and skip
        // the source.
        _cancellationSource?.Dispose();
        _cancellationSource = null;
        UserContext.Changed -= OnUserContextOnChanged;
    }
}
