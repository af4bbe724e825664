/*
 * Runs DoWorkAsync repeatedly on a background loop. Between runs it waits for an interval that
 * moves one entry further along Intervals after each run, stopping at the last entry. NotifyChange
 * cuts the wait short and drops back to the first interval, while CancelWait(true) runs the work
 * at once. StartLoop begins the loop, which stops when its token is cancelled or when disposal
 * breaks the wait.
 */
using Serilog;

namespace Pelberia.Editor.Services;

public abstract class ServiceWithAdaptiveInterval : ServiceBase
{
    #region Properties

    private readonly TimeProvider _timeProvider;
    private CancellationTokenSource _waitTokenSource;
    private readonly object _waitLock = new();
    private int _currentIntervalIndex;
    protected TimeSpan CurrentInterval;
    private bool _runImmediately;
    /// <summary>
    /// Intervals must hold at least one entry; indexes are capped at the last one.
    /// </summary>
    protected abstract List<TimeSpan> Intervals { get; }
    protected abstract TimeSpan StartInterval { get; }

    #endregion

    protected ServiceWithAdaptiveInterval(TimeProvider timeProvider)
    {
        _timeProvider = timeProvider;
        _waitTokenSource = new CancellationTokenSource();
    }

    protected virtual string ServiceName => GetType().Name;

    protected void StartLoop(CancellationToken loopToken)
    {
        // The loop starts at the last entry and stays there until NotifyChange resets it, while
        // the first wait uses StartInterval instead.
        _currentIntervalIndex = Intervals.Count - 1;
        CurrentInterval = StartInterval;
        
        // The loop runs fire-and-forget, and work errors are logged inside the loop rather than
        // observed here.
        _ = ExecuteAsync(loopToken);
    }

    /// <summary>
    /// Notify state change within the service to trigger recovery to the initial interval.
    /// </summary>
    protected void NotifyChange()
    {
        // no-op if already in the initial interval
        if (_currentIntervalIndex == 0) return;

        UpdateInterval(0);
        CancelWait(false);
    }

    /// <summary>
    /// Cancel the waiting, exept the service choose the current interval again.
    /// </summary>
    protected void CancelWait(bool runImmediately)
    {
        // The old source is swapped out under the lock so that later waits link to the fresh
        // source. Cancelling happens outside the lock.
        _runImmediately = runImmediately;
        CancellationTokenSource prevTokenSource;
        lock (_waitLock)
        {
            prevTokenSource = _waitTokenSource;
            _waitTokenSource = new CancellationTokenSource();
        }

        prevTokenSource?.Cancel();
        lock (_waitLock)
        {
            prevTokenSource?.Dispose();
        }
    }

    #region Internal Methods
        
    /// <summary>
    /// Main executing task
    /// </summary>
    private async Task ExecuteAsync(CancellationToken loopToken)
    {
        while (!loopToken.IsCancellationRequested)
        {
            Log.Debug("({ServiceName}) Next run in {Interval}", ServiceName, CurrentInterval);
            try
            {
                using var token = LinkWaitToken(loopToken);
                await Task.Delay(CurrentInterval, _timeProvider, token.Token);
            }
            catch (ObjectDisposedException ex)
            {
                // The service was disposed, so the wait source can no longer be used.
                Log.Error(ex, "({ServiceName}) Scheduled loop stopped", ServiceName);
                break;
            }
            catch (TaskCanceledException)
            {
                // A plain cancel restarts the wait with the possibly reset interval. Cancelling
                // the loop token also lands here and ends the loop through the while check.
                if (!_runImmediately) continue;
                _runImmediately = false;
            }

            // For example, with Intervals of 1s, 5s and 30s after NotifyChange: wait 1s, run, wait
            // 5s, run, then wait 30s before every later run.
            UpdateInterval(_currentIntervalIndex + 1);

            try
            {
                await DoWorkAsync(loopToken);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "({ServiceName}) Error during scheduled work", ServiceName);
            }
        }
    }

    private void UpdateInterval(int intervalIndex)
    {
        _currentIntervalIndex = Math.Min(intervalIndex, Intervals.Count - 1);
        CurrentInterval = Intervals[_currentIntervalIndex];
    }

    private CancellationTokenSource LinkWaitToken(CancellationToken loopToken)
    {
        lock (_waitLock)
        {
            return CancellationTokenSource.CreateLinkedTokenSource(_waitTokenSource.Token, loopToken);
        }
    }

    #endregion

    protected abstract Task DoWorkAsync(CancellationToken stoppingToken);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Once the wait source is disposed, the next LinkWaitToken throws
            // ObjectDisposedException, which ends the loop.
            lock (_waitLock)
            {
                _waitTokenSource?.Dispose();
            }
        }
        base.Dispose(disposing);
    }
}
