/*
 * Runs periodic synchronization passes once the user context reports it has loaded. Each timer
 * callback stops the timer, checks both data services are connected, publishes a fresh
 * SynchronizationContext to the chain start, awaits it, then rearms the timer whatever the
 * outcome. Dispose unhooks the event, releases any in-flight context and stops the timer, using
 * Interlocked exchanges so only one side disposes a context.
 */
using System;
using System.Threading;
using Duende.IdentityModel.OidcClient;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport.Synchronization;
using Pelberia.Data.Web;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public class DataSynchronizer: IDisposable
{
    private readonly IUserContext _userContext;
    private readonly SynchronizationChainStart _synchronizationChainSubject;
    private readonly TimeSpan _schedule;
    private readonly string _comment;
    private Timer _timer;
    private SynchronizationContext _currentSyncContext;
    private readonly TimeSpan _startIn;
    private readonly IOnline _online;
    private readonly IOffline _offline;

    internal DataSynchronizer (string comment, IUserContext userContext, TimeSpan startIn, TimeSpan schedule, SynchronizationChainStart chainStart, IOnline online, IOffline offline)
    {
        _comment = comment;
        _userContext = userContext;
        _schedule = schedule;
        _synchronizationChainSubject = chainStart;
        _online = online ?? throw new ArgumentNullException(nameof(online));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));

        _startIn = startIn;
        // Created disabled, so no pass can run before the Loaded event fires.
        _timer = new Timer(RunSynchronizers, null, Timers.Disabled, Timers.Disabled);
        _userContext.Loaded += OnUserContextOnLoaded;
    }

    private void OnUserContextOnLoaded()
    {
        // The first pass runs after _startIn; later spacing comes from the callback's own
        // rearming.
        _timer?.Change(_startIn, _schedule);
    }

    private async void RunSynchronizers(object state)
    {
        // Stopping the timer first keeps passes from overlapping while this one awaits.
        _timer?.Change(Timers.Disabled, Timers.Disabled);

        if (!_online.IsConnected || !_offline.IsConnected)
        {
            Logger.Information($"Data synchronization skipped - data services not available");
            // The retry waits a full schedule interval, not _startIn.
            _timer?.Change(_schedule, _schedule);
            return;
        }

        var context = _currentSyncContext = new SynchronizationContext(_comment, _userContext);
        var contextId = context.Id;

        try
        {
            var awaiter = context.GetAwaiter();
            Logger.Verbose($"#{contextId}: queued");
            _synchronizationChainSubject.OnNext(context);
            
            var sw = await awaiter;
        }
        catch (OperationCanceledException)
        {
            Logger.Verbose($"#{contextId}: cancelled");
        }
        catch (NotSupportedLocalDbException ex)
        {
            Logger.Information($"#{contextId}: failed {ex}");
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"#{contextId}: failed: {ex.Message}");
        }
        finally
        {
            // Only the run's own context is released, and only if Dispose has not released it.
            if (Interlocked.CompareExchange(ref _currentSyncContext, null, context) == context) context.Dispose();
            Logger.Verbose($"#{contextId}: ended");
            // Rearming in finally schedules the next pass after every outcome; once Dispose has
            // nulled _timer, nothing is rearmed.
            _timer?.Change(_schedule, _schedule);
        }
    }

    public void Dispose()
    {
        _userContext.Loaded -= OnUserContextOnLoaded;

        // Taking the context here makes the running pass's CompareExchange fail, so it skips a
        // second Dispose.
        Interlocked.Exchange(ref _currentSyncContext, null)?.Dispose();

        // Nulling the field first turns the callback's ?. calls into no-ops.
        var timer = Interlocked.Exchange(ref _timer, null);
        timer?.Change(Timers.Disabled, Timers.Disabled);
        timer?.Dispose();
    }
}
