/*
 * Acts as one link of the sync chain: it takes a context and runs its action with the context's
 * cancellation token. After the action it forwards the context to its own subscribers, so steps
 * subscribed one after another form a sequence. A context that is already completed stops at the
 * step. If either data service is down, the step completes the context and does not forward it. A
 * failing or cancelled action is only logged, so the context still moves on.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data.Local;
using Pelberia.Data.Web;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public class SynchronizationChainStep : IObserver<SynchronizationContext>, IObservable<SynchronizationContext>
{
    private readonly Subject<SynchronizationContext> _subscriber = new();
    /// <summary>
    /// Used only to label log lines.
    /// </summary>
    private readonly string _comment;
    private readonly Func<CancellationToken, Task> _action;
    /// <summary>
    /// Each constructor assigns only one of the two delegates; the other stays null.
    /// </summary>
    private readonly Func<IUserContext, CancellationToken, Task> _actionWithUserContext;
    private readonly IOnline _online;
    private readonly IOffline _offline;

    public SynchronizationChainStep(string comment,
                                    Func<CancellationToken, Task> action,
                                    IOnline online, IOffline offline)
    {
        _comment = comment;
        _action = action;
        _online = online ?? throw new ArgumentNullException(nameof(online));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
    }

    public SynchronizationChainStep(string comment, 
                                    Func<IUserContext, CancellationToken, Task> action,
                                    IOnline online, IOffline offline)
    {
        _comment = comment;
        _actionWithUserContext = action;
        _online = online ?? throw new ArgumentNullException(nameof(online));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
    }

    public async void OnNext(SynchronizationContext context)
    {
        // Returns without forwarding, so once a gate or step completes the context, every later
        // step is skipped.
        if (context.IsCompleted) return;

        // Unlike the chain start, this step does not wait for the online service; the run ends
        // here instead.
        if (!_online.IsConnected || !_offline.IsConnected)
        {
            Logger.Information($"#{context.Id}: step '{_comment}' failed: can't run while data services are not available");
            context.MarkAsCompleted();
            return;
        }
        
        try
        {
            Logger.Verbose($"#{context.Id}: step '{_comment}' started");
            // The user-context delegate takes precedence; if both delegates are null, nothing
            // runs, but the context is still forwarded.
            if (_actionWithUserContext != null)
            {
                await _actionWithUserContext(context.UserContext, context.Cancellation).ConfigureAwait(false);
            }
            else if (_action != null)
            {
                await _action(context.Cancellation).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            Logger.Verbose($"#{context.Id}: step '{_comment}' cancelled");
        }
        catch (NotSupportedInOfflineModeException e)
        {
            Logger.Warning(e, $"#{context.Id}: step '{_comment}' failed: {e.Message}");
        }
        catch (Exception e)
        {
            Logger.Warning(e, $"#{context.Id}: step '{_comment}' failed: {e.Message}");
        }
        finally
        {
            Logger.Verbose($"#{context.Id}: step '{_comment}' ended");
            // Forwarding inside finally passes the context on after success, cancellation or
            // failure alike.
            _subscriber.OnNext(context);
        }
    }

    /// <summary>
    /// Upstream errors are only logged, never passed on to subscribers.
    /// </summary>
    public void OnError(Exception error)
    {
        Logger.Warning(error, "Sync step failed: " + error.Message);
    }

    public void OnCompleted()
    {
    }

    public IDisposable Subscribe(IObserver<SynchronizationContext> observer)
    {
        return _subscriber.Subscribe(observer);
    }
}
