/*
 * Starts a sync run each time the observed availability stream reports true. Each run creates a
 * new context on a thread-pool task, publishes it to subscribers and waits until the chain
 * completes or cancels it. The context is disposed in every outcome. Dispose stops the current run
 * and cancels the pulse source, after which true values start nothing.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Local;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public class SynchronizationTrigger : IObserver<bool>, IObservable<SynchronizationContext>, IDisposable
{
    private readonly Subject<SynchronizationContext> _subject = new();
    private readonly string _comment;
    private readonly IUserContext _userContext;
    private readonly IDisposable _serviceAvailabilitySubscription;

    /// <summary>
    /// Holds the latest pulse's context so Dispose can stop it; overlapping pulses overwrite it
    /// without locking.
    /// </summary>
    private SynchronizationContext _currentContext = null;

    private CancellationTokenSource _pulseCancellation = new();

    public SynchronizationTrigger(string comment, IUserContext userContext, IObservable<bool> serviceAvailability)
    {
        _comment = comment;
        _userContext = userContext;
        
        _serviceAvailabilitySubscription = serviceAvailability.Subscribe(this);
    }
    
    
    private void PulseOnSeparateThread(CancellationTokenSource pulseCancellation)
    {
        // The task is discarded, so OnNext returns at once; the token only keeps the task from
        // starting if cancellation comes first.
        _ = Task.Run(async () =>
        {
            var context = new SynchronizationContext(_comment, _userContext);
            _currentContext = context;
            var operationId = context.Id;
            
            try
            {
                Logger.Verbose($"#{operationId}: queued");
                _subject.OnNext(context);
                // Returns normally when the chain marks the context completed; Cancel or Dispose
                // on the context makes this throw OperationCanceledException.
                await context.GetAwaiter().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                Logger.Verbose($"#{operationId}: cancelled");
            }
            catch (NotSupportedLocalDbException e)
            {
                Logger.Information($"#{operationId}: failed {e.Message}");
                // This class's OnError is empty, so the error ends up only in the log.
                OnError(e);
            }
            catch (Exception e)
            {
                Logger.Warning(e, $"#{operationId}: failed: {e.Message}");
                OnError(e);
            }
            finally
            {
                // Releases the context's token source and its user-context subscription whatever
                // the outcome.
                context.Dispose();
                // Clears the field only if no newer pulse has replaced it.
                if (_currentContext == context) _currentContext = null;
                Logger.Verbose($"#{operationId}: ended");
            }
        }, pulseCancellation.Token);
    }


    #region IObserver<bool> - connections availability
    
    public void OnNext(bool value)
    {
        var pulse = _pulseCancellation;
        // False values are ignored, and a null or cancelled pulse source means the trigger has
        // been disposed.
        if (value && pulse != null && !pulse.IsCancellationRequested)
        {
            PulseOnSeparateThread(pulse);
        }
    }

    public void OnError(Exception error)
    {
    }

    public void OnCompleted()
    {
    }
    
    #endregion

    #region IObservable<SynchronizationContext>

    public IDisposable Subscribe(IObserver<SynchronizationContext> synchronizer)
    {
        return _subject.Subscribe(synchronizer);
    }

    #endregion
    
    public void Dispose()
    {
        _subject.OnCompleted();
        _serviceAvailabilitySubscription?.Dispose();
        _currentContext?.Dispose();
        _currentContext = null;
        
        // Swapping in null first lets a concurrent OnNext see null and start no new pulse.
        var pc = Interlocked.Exchange(ref _pulseCancellation, null);
        pc?.Cancel(); 
        pc?.Dispose();
    }
}
