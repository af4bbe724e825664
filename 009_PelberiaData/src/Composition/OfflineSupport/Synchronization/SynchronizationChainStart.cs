/*
 * Heads the sync chain: each incoming context must pass an authentication gate, a single-run gate
 * and an offline-service gate, and then waits for the online service if needed. Only then is the
 * context forwarded to subscribers. The method then holds a one-slot counter until the context's
 * task finishes, which keeps a second sync from starting meanwhile.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data.Local;
using Pelberia.Data.Web;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public class SynchronizationChainStart : IObserver<SynchronizationContext>, IObservable<SynchronizationContext>
{
    private readonly Subject<SynchronizationContext> _subscriber = new();
    /// <summary>
    /// 0 when idle, 1 while a sync holds the slot; it is changed only through Interlocked.
    /// </summary>
    private long _runningCount;
    private readonly IUserContext _userContext;
    private readonly ServiceConnectivityAwaiter _connectivityAwaiter;
    private readonly IOnline _online;
    private readonly IOffline _offline;

    public SynchronizationChainStart(IUserContext userContext, ServiceConnectivityAwaiter connectivityAwaiter, IOnline online, IOffline offline)
    {
        _userContext = userContext;
        _connectivityAwaiter = connectivityAwaiter;
        _online = online ?? throw new ArgumentNullException(nameof(online));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
    }
    
    /// <summary>
    /// Being async void, the caller regains control at the first await and is not told when the
    /// sync ends.
    /// </summary>
    public async void OnNext(SynchronizationContext context)
    {
        if (!_userContext.IsAuthenticated)
        {
            Logger.Information($"#{context.Id}: can't run if the user is not logged in");
            context.MarkAsCompleted();
            return;
        }

        // Atomically swaps 0 for 1; a prior value of 1 means another run holds the slot. Example:
        // two contexts arriving together read 0 and 1, and only the first proceeds.
        if (Interlocked.CompareExchange(ref _runningCount, 1, 0) != 0)
        {
            Logger.Information($"#{context.Id}: another sync is already running, will stop this sync request");
            context.MarkAsCompleted();
            return;
        }

        if (!_offline.IsConnected)
        {
            Logger.Information($"#{context.Id}: can't run while offline data service is not available, will stop this sync request");
            context.MarkAsCompleted();
            // The slot was claimed just above, so this release is needed or every later request
            // would be refused.
            Interlocked.Decrement(ref _runningCount);
            return;
        }

        if (!_online.IsConnected)
        {
            Logger.Information($"#{context.Id}: can't run while online data service is not available; will await the service to become available");
            // This waits with no timeout while the slot is still held, so other requests are
            // turned away until the online service returns.
            await _connectivityAwaiter.GetAwaiter();
            Logger.Information($"#{context.Id}: online data service became available");
        }

        // The running slot is claimed at the single-run check and released by any gate that rejects the request.
        
        Logger.Verbose($"#{context.Id}: sync chain started");
        // Downstream observers see the context here; the run ends when something calls
        // MarkAsCompleted or Cancel on it.
        _subscriber.OnNext(context);
        var id = context.Id;
        try
        {
            // A cancelled context task throws OperationCanceledException, which is logged only at
            // verbose level.
            await context.GetAwaiter().ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            Logger.Verbose($"#{id}: cancelled");
        }
        catch (Exception e)
        {
            Logger.Error(e, $"#{id}: sync failed");
        }
        
        // Both catch blocks swallow their exceptions, so the slot is freed after success,
        // cancellation and failure alike.
        Interlocked.Decrement(ref _runningCount);
    }

    public void OnError(Exception error) => throw error;

    public void OnCompleted()
    {
    }

    public IDisposable Subscribe(IObserver<SynchronizationContext> observer)
    {
        return _subscriber.Subscribe(observer);
    }

}
