/*
 * Watches whether the server answers while the data provider is in Online mode. When online, a
 * timer emits every 15 seconds, starting 15 seconds after the switch to Online. Those timer ticks
 * and forced checks become ping attempts that Concat runs one at a time. A ping already in flight
 * is reused through _currentPingTask. A failed ping in Online mode opens a single disconnect
 * notification through the provider's retry confirmation. A later success or leaving Online
 * cancels that notification, and a confirmed retry queues a forced check; Check lets callers ask
 * on demand.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using System.Runtime.CompilerServices;
using Pelberia.Baseball.Data.Offline;

namespace Pelberia.Baseball.Data;

internal sealed partial class ConnectionHealth : IConnectionHealth
{
    private readonly string _serverUri;
    private readonly OfflineBaseballDataProvider _dataProvider;

    private static TimeSpan PingTimeout { get; } = TimeSpan.FromSeconds(10);
    private static TimeSpan RefreshPeriod { get; } = TimeSpan.FromSeconds(15);
    private static bool DebugMode => false;

    private readonly CompositeDisposable _disposables = [];
    /// <summary>
    /// Holds the ping in progress, or null, so timer checks and Check calls await one shared ping
    /// instead of starting parallel ones.
    /// </summary>
    private Task<bool>? _currentPingTask = null;
    /// <summary>
    /// Non-null exactly while a disconnect notification is pending; its presence also stops a
    /// second notification from being opened.
    /// </summary>
    private CancellationTokenSource? _lastDisconnectNotificationCancellation = null;

    private readonly Subject<string> _forceCheck = new();

    private HttpClient? _client = null;

    internal ConnectionHealth(string webClientBaseAddress, OfflineBaseballDataProvider dataProvider, bool checkConnectionHealth)
    {
        _serverUri = webClientBaseAddress;
        _dataProvider = dataProvider;

        if (checkConnectionHealth)
        {
            // Do runs on every mode value, before DistinctUntilChanged, so leaving Online
            // always drops a pending disconnect notification.
            var onlineMode = dataProvider.ModeChanged
                .Do(mode => CancelLastDisconnectNotification($"offline mode is {mode}", mode != OfflineDataMode.Online))
                .Select(mode => mode == OfflineDataMode.Online)
                .DistinctUntilChanged();

            // Skip(1) drops the first distinct value, so only later switches are logged.
            onlineMode
                .Skip(1)
                .Do(online => this.LogInformation("ConnectionCheck", online ? "Enable connection health checker." : "Disable connection health checker."))
                .Subscribe()
                .DisposeWith(_disposables);

            // Switch discards the previous timer on each mode change; offline emits a single 0,
            // which becomes check "#0" and resolves to true without pinging.
            onlineMode
                .Select(
                    online => online
                        ? Observable.Timer(RefreshPeriod, RefreshPeriod)
                        : Observable.Return(0L))
                .Switch()
                .Select(tick => $"#{tick}")
                .Merge(_forceCheck.Where(_ => dataProvider.Mode == OfflineDataMode.Online))
                .Select(
                    checkName => Observable.FromAsync(
                        () =>
                        { // Call only once for concrete check
                            // Inside the deferred call, mode is read again because it may have
                            // changed since the tick was queued.
                            return
                                dataProvider.Mode != OfflineDataMode.Online
                                ? Task.FromResult(true)
                                : _currentPingTask ?? TryConnect(checkName);
                        }))
                .Concat()
                .Subscribe()
                .DisposeWith(_disposables);
        }
    }

    private void CancelLastDisconnectNotification(string reason = "", bool condition = true)
    {
        // Does nothing when the caller's condition is false or no notification is pending.
        if (!condition || _lastDisconnectNotificationCancellation == null) return;

        if (!string.IsNullOrEmpty(reason))
        {
            this.LogDebug("ConnectionCheck", $"Cancel previous disconnect notification because {reason}.");
        }

        _lastDisconnectNotificationCancellation?.Cancel();
        _lastDisconnectNotificationCancellation?.Dispose();
        _lastDisconnectNotificationCancellation = null;
    }

    private async Task<bool> TryConnect(string checkName)
    {
        // Stored before awaiting so concurrent callers share it; cleared again at the end.
        _currentPingTask = Ping();

        var success = await _currentPingTask;

        // A success ends a pending notification; a failure opens one only if none is pending and
        // the mode is still Online, so repeated failures never stack prompts.
        if (success && _lastDisconnectNotificationCancellation != null)
        {
            CancelLastDisconnectNotification($"next ping {checkName} succeeded", true);
        }
        else if (!success && _lastDisconnectNotificationCancellation == null && _dataProvider.Mode == OfflineDataMode.Online)
        {
            this.LogInformation("ConnectionCheck", $"Notify disconnect after ping {checkName} failed.");

            // The source is created and stored before Task.Run, so a success or mode change racing
            // with the prompt can already cancel it.
            var notificationToken = (_lastDisconnectNotificationCancellation = new()).Token;
            _ = Task.Run(() => ConfirmRetry(checkName, notificationToken));
        }

        _currentPingTask = null;
        return success;
    }

    /// <summary>
    /// Tells the user the server is out of reach (through the data provider's retry confirmations);
    /// a confirmed retry checks again at once.
    /// </summary>
    private async Task ConfirmRetry(string checkName, CancellationToken cancellation)
    {
        var answer = await _dataProvider.ConfirmRetry(null!, ping: true, cancellation);
        // Only an explicit true that arrives before cancellation queues a forced check, named for
        // example "#3 retry".
        if (answer == true && !cancellation.IsCancellationRequested) _forceCheck.OnNext($"{checkName} retry");
    }

    private async Task<bool> Ping()
    {
        // Created lazily with the 10 second timeout; after a failed check it is disposed and
        // nulled so the next ping starts with a fresh client.
        _client ??= new() { Timeout = PingTimeout };

        if (await IsServerReachable(_serverUri, _client)) return true;

        var client = _client;
        _client = null;

        client?.Dispose();

        return false;
    }

    private static async Task<bool> IsServerReachable(string serverUri, HttpClient client, CancellationToken cancellation = default)
    {
        // A server URI of the form "X{0}Y" gives "XsportY/api/health" and "XbaseballY/api/health",
        // both probed concurrently with HEAD.
        var checkUri1 = serverUri.Replace("{0}", "sport") + "/api/health";
        var checkUri2 = serverUri.Replace("{0}", "baseball") + "/api/health";

        using var request1 = new HttpRequestMessage(HttpMethod.Head, checkUri1);
        using var request2 = new HttpRequestMessage(HttpMethod.Head, checkUri2);
        Task<HttpResponseMessage>? task1 = null;
        Task<HttpResponseMessage>? task2 = null;

        try
        {
            task1 = client.SendAsync(request1, cancellation);
            task2 = client.SendAsync(request2, cancellation);

            await Task.WhenAll(task1, task2);

            // Reachable when either endpoint returns a success status.
            return task1.Result.IsSuccessStatusCode || task2.Result.IsSuccessStatusCode;
        }
        catch (Exception ex) when (ex.IsGracefulCancel(cancellation))
        {
            // A graceful cancel of the passed token reports reachable; any other exception reports
            // unreachable.
            return true;
        }
        catch 
        {
            return false;
        }
        finally
        {
            // Only responses that were actually received are disposed; the requests are disposed
            // by their using declarations.
            if (task1?.IsCompletedSuccessfully == true) task1.Result.Dispose();
            if (task2?.IsCompletedSuccessfully == true) task2.Result.Dispose();
        }
    }

    public async Task<bool> Check(TimeSpan? timeout = null, bool returnTrueWhenOffline = true, [CallerMemberName] string caller = null!)
    {
        if (returnTrueWhenOffline)
        {
            // Only Offline short-circuits to true; other modes still ping.
            if (_dataProvider.Mode == OfflineDataMode.Offline)
                return true;
        }

        // The caller's member name becomes the check name used in log messages.
        var task = _currentPingTask ?? TryConnect(caller);

        if (timeout == null)
        {
            return await task;
        }
        else
        {
            // True only if the ping finishes first and succeeds; with a 2 second timeout and a 5
            // second ping, the result is false while the ping keeps running.
            return task == (await Task.WhenAny(task, Task.Delay(timeout!.Value))) && task.Result;
        }
    }

    public void Dispose()
    {
        _lastDisconnectNotificationCancellation?.Dispose();

        _client?.Dispose();
        _disposables.Dispose();
    }

    ~ConnectionHealth()
    {
        Dispose();
    }
}
