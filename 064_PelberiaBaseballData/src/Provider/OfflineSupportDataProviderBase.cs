/*
 * Every data call is routed by the context's mode. Online calls go through a retry loop that asks
 * the context whether to try again, while Offline and Local modes answer from the offline
 * delegate. The generic subclass binds the online delegate to a web provider and the offline one
 * to a local provider. Writes that succeed online are repeated on the local side, and writes made
 * while not online also run registerChangeOffline. The mode is read again after a failure, so a
 * call started online can finish offline.
 */
using Humanizer;
using Polly;
using System.Runtime.CompilerServices;

namespace Pelberia.Baseball.Data.Provider;

public abstract partial class OfflineSupportDataProviderBase
{
    protected readonly IOfflineSupportDataProviderContext _context;

    protected OfflineSupportDataProviderBase(IOfflineSupportDataProviderContext context)
    {
        _context = context;
    }

    /// <summary>
    /// Local mode counts as not logged in, and IsOnline and IsOffline are both false in it; Execute
    /// answers Local mode from the offline delegate, while ExecuteOfflineOnly does nothing in it.
    /// </summary>
    protected bool IsLoggedIn => _context.Mode != OfflineDataMode.Local;
    protected bool IsOffline => _context.Mode == OfflineDataMode.Offline;
    protected bool IsOnline => _context.Mode == OfflineDataMode.Online;

    protected Task<TResult> Execute<TResult>(
        Func<Task<TResult>> online,
        Func<Task<TResult>> offline,
        Func<bool> retryAfterSwitchToOffline,
        CancellationToken cancellation,
        [CallerMemberName] string caller = null)
        => Execute(online, offline, retryAfterSwitchToOffline, _ => Task.CompletedTask, cancellation, caller);

    /// <summary>
    /// Online, the online call runs (retried as the user confirms) and its result goes to
    /// updateLocal; in the other modes the offline call answers. When the online call fails after
    /// the mode switched to offline, the offline call answers if retryAfterSwitchToOffline says so.
    /// </summary>
    protected async Task<TResult> Execute<TResult>(
        Func<Task<TResult>> online,
        Func<Task<TResult>> offline,
        Func<bool> retryAfterSwitchToOffline,
        Func<TResult, Task> updateLocal,
        CancellationToken cancellation,
        [CallerMemberName] string caller = null)
    {
        cancellation.ThrowIfCancellationRequested();
        // Both Offline and Local modes take this path, and updateLocal is not called on it.
        if (!IsOnline) return await offline();

        TResult result;
        try
        {
            result = await OnlineWithRetry(online, cancellation, caller);
        }
        catch (Exception ex) when (!ex.IsGracefulCancel(cancellation) && IsOffline && retryAfterSwitchToOffline())
        {
            return await offline();
        }

        if (updateLocal != null) await updateLocal(result);
        return result;
    }

    protected Task Execute(
            Func<Task> onlineCommand,
            Func<Task> offlineCommand,
            Func<Task> registerChangeOffline = null,
            [CallerMemberName] string caller = null)
        => Execute(online: async () =>
            {
                await onlineCommand();
                return null as object;
            },
            offline: async () =>
            {
                await offlineCommand();
                if (registerChangeOffline != null) await registerChangeOffline();
                return null as object;
            },
            retryAfterSwitchToOffline: () => false,
            updateLocal: _ => offlineCommand(),
            cancellation: CancellationToken.None,
            caller
            );

    protected Task ExecuteOnlineOnly(
            Func<Task> onlineCommand,
            [CallerMemberName] string caller = null)
        => Execute(onlineCommand, offlineCommand: () => Task.CompletedTask, caller: caller);

    /// <summary>
    /// Uses IsOffline rather than IsOnline, so in Local mode the command is skipped just as it is
    /// online.
    /// </summary>
    protected Task ExecuteOfflineOnly(
        Func<Task> offlineCommand)
        => IsOffline ? offlineCommand() : Task.CompletedTask;

    /// <summary>
    /// Offline and Local modes, and online failures after a switch to offline, return offlineValue
    /// instead of querying anything.
    /// </summary>
    protected Task<T> QueryOnlineOnly<T>(
        Func<Task<T>> onlineQuery,
        Func<T> offlineValue,
        CancellationToken cancellation,
        [CallerMemberName] string caller = null)
        => Execute(onlineQuery, offline: () => Task.FromResult(offlineValue()), retryAfterSwitchToOffline: () => true, cancellation, caller);

    protected Task<T?> QueryOnlineOnly<T>(
        Func<Task<T?>> onlineQuery,
        CancellationToken cancellation,
        [CallerMemberName] string caller = null)
        => QueryOnlineOnly(onlineQuery, () => default(T), cancellation, caller);
    
    protected Task<IEnumerable<T>> QueryOnlineOnly<T>(
        Func<Task<IEnumerable<T>>> onlineQuery,
        CancellationToken cancellation,
        [CallerMemberName] string caller = null)
        => QueryOnlineOnly<IEnumerable<T>>(onlineQuery, Enumerable.Empty<T>, cancellation, caller);
    
    private async Task<TResult> OnlineWithRetry<TResult>(
        Func<Task<TResult>> onlineQuery,
        CancellationToken cancellation,
        [CallerMemberName] string caller = null)
    {
        caller ??= "OnlineWithRetry";

        // Linked to the caller's token, so a declined retry can cancel the loop without cancelling
        // the caller's token.
        CancellationTokenSource combinedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellation); 

        try
        {
            PolicyResult<TResult> result = await Policy
                .Handle<Exception>()
                .WaitAndRetryForeverAsync(attempt => TimeSpan.FromSeconds(1),
                    async (ex, attempt, _) =>
                    {
                        // A graceful cancel rethrows at once, before any log or retry prompt.
                        if (ex.IsGracefulCancel(cancellation)) throw ex;
                        
                        // Unauthorized failures skip the warning but still reach the retry prompt;
                        // the attempt count prints as an ordinal, so 2 becomes "2nd".
                        if (!ex.IsUnauthorized()) this.LogWarning("SynergyData", ex, $"Web data call failed for the {attempt.Ordinalize()} time.", caller: caller);

                        bool? retryAnswer = await _context.ConfirmRetry(ex, ping: false, cancellation: cancellation);
                        if (retryAnswer == null) throw ex; // null -> throw the original exception back to the caller
                        if (retryAnswer == true)
                        {
                            this.LogInformation("SynergyData", $"Retry confirmed for web data call that failed for {attempt.Ordinalize()} time; retry.", caller: caller);
                        }
                        else
                        {
                            this.LogInformation("SynergyData", $"Retry declined for web data call that failed for {attempt.Ordinalize()} time; abort.", caller: caller);
                            // Cancelling the linked token stops the policy before the next try, so
                            // a declined retry reaches the caller as an OperationCanceledException
                            // from the linked-token check below rather than as the web error.
                            combinedCancellation.Cancel(); 
                        }
                    })
                .ExecuteAndCaptureAsync(async _ => await onlineQuery(), combinedCancellation.Token);

            if (result.Outcome == OutcomeType.Successful)
            {
                return result.Result!;
            }

            cancellation.ThrowIfCancellationRequested(); // will throw cancellation if it was the cause in this "web call in a while loop" style
            combinedCancellation.Token.ThrowIfCancellationRequested(); // will throw cancellation if it was the cause in this "web call in a while loop" style
            // Reached only when neither token is cancelled, such as after a null retry answer, so
            // the original exception is rethrown.
            throw result.FinalException;
        }
        finally
        {
            combinedCancellation?.Dispose();
        }
    }
}

public abstract class OfflineSupportDataProviderBase<TDataProvider> : OfflineSupportDataProviderBase
{
    protected OfflineSupportDataProviderBase (
        IOfflineSupportDataProviderContext context,
        TDataProvider webProvider,
        TDataProvider localProvider) : base(context)
    {
        Web = webProvider;
        Local = localProvider;
    }

    /// <summary>
    /// Web is protected and Local is public; Query and Execute bind online delegates to Web and
    /// offline delegates to Local.
    /// </summary>
    protected TDataProvider Web { get; }

    public TDataProvider Local { get; }
    
    protected Task<TResult> Query<TResult>(
        Func<TDataProvider, Task<TResult>> query,
        Func<bool> retryAfterSwitchToOffline,
        Func<TResult, Task> updateLocal = null,
        CancellationToken cancellation = default,
        [CallerMemberName] string caller = null
        )
        => Execute(
            () => query(Web),
            () => query(Local),
            retryAfterSwitchToOffline,
            updateLocal,
            cancellation,
            caller);

    /// <summary>
    /// Passes the same command to both providers, so a successful web write is replayed on Local.
    /// </summary>
    protected Task Execute(
        Func<TDataProvider, Task> command,
        Func<Task> registerChangeOffline = null,
        [CallerMemberName] string caller = null
        )
        => Execute(
            () =>  command(Web),
            () => command(Local),
            registerChangeOffline,
            caller);
}
