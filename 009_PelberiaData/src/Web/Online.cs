/*
 * Tracks whether the remote web service can be reached and runs web calls through that status. The
 * constructor wraps a plain availability source in a transformed one that turns every status to
 * false when the configuration forces offline mode. It then turns that stream into transition log
 * lines and a stream that fires only on offline-to-online changes. SetupPingingServiceAvailability
 * later swaps in a ping-based source under the same transformed stream. TryQuery and TryCommand
 * both go through Handle, which checks availability, runs the call, maps exceptions to a failed
 * AttemptResult with an optional HTTP status and a drop-local-changes flag, and writes an audit
 * entry.
 */
#region Using

using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client.Data.Composition;
using Pelberia.Data.Composition.ServiceAvailability;
using Pelberia.Client.Data.Composition.WebCommandsDecorators;
using Pelberia.Client.Data.Extensions;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.OfflineSupport.Synchronization;
using Pelberia.Data.Utils;
using Pelberia.Data.Web.ServiceAvailability;

#endregion

namespace Pelberia.Data.Web;

/// <summary>
/// Hooks up to live data sources to monitor overal
/// status of the online assets.
/// This will also be responsible for building the online
/// streams.
/// </summary>
public class Online : IOnline
{
    /// <summary>
    /// This is the single status source for the instance: ServiceStatus, IsConnected, Handle and
    /// the transition stream all read it, and SetupPingingServiceAvailability replaces its
    /// underlying source in place.
    /// </summary>
    private readonly TransformedServiceAvailability _serviceStatus;

    public Online()
    {
        var lowLevel = new PlainServiceAvailability(Timers.RetryRemoteServiceAvailability);
        _serviceStatus = new TransformedServiceAvailability(lowLevel, IsReallyOnline);

        var whenBecomesAvailable = new Subject<bool>();
        _serviceStatus
            .PairWithPrevious(_serviceStatus.LastStatus)
            .Select(pair =>
                      {
                          // Only a false-to-true pair counts as coming online; true-to-true and
                          // false-to-false pairs return false and are filtered out below.
                          var gotOnline = !pair.PreviousValue && pair.CurrentValue;

                          if (gotOnline)
                          {
                              Logger.Information("Synergy.Data.Web.Online: service became available");
                          }

                          // The reverse transition is only logged; nothing downstream is signalled
                          // when the service goes away.
                          if (pair.PreviousValue && !pair.CurrentValue)
                          {
                              Logger.Information("Synergy.Data.Web.Online: service became unavailable");
                          }

                          return gotOnline;
                      })
            .Where(isOnline => isOnline)
            .Subscribe(whenBecomesAvailable);
        // The Subject is hot: subscribers receive only transitions that happen after they
        // subscribe, never a replay of the current state.
        WhenServiceBecomesAvailable = whenBecomesAvailable;

        return;

        // This applies to every raw status: with ForcedOffline set, a source reporting true still
        // yields false, so the service looks unavailable to every consumer.
        static bool IsReallyOnline(bool isOnline)
        {
            return !Configuration.ForcedOffline && isOnline;
        }
    }

    public IObservable<bool> ServiceStatus { get { return _serviceStatus; } }

    /// <summary>
    /// end user added support to make the application aware
    /// de network status.. if they set this to false, client will
    /// try to connect on every call
    /// </summary>
    public bool NoCheck { get; set; }

    /// <summary>
    /// this is true if we can actually connect or by passing the check
    /// </summary>
    public bool IsConnected => NoCheck || _serviceStatus.LastStatus;

    /// <summary>
    /// Callers get only the token of a source that cancels itself after ServiceTimeout, so
    /// cancellation comes from that timeout alone.
    /// </summary>
    public CancellationToken CancellationTokenSourceFactory()
    {
        var source = new CancellationTokenSource();
        source.CancelAfter(Timers.ServiceTimeout);

        return source.Token;
    }

    /// <summary>
    /// It will try to run the query, online or not depending on the state of the connection
    /// And if it's not available, will produce a failed Attempt
    /// </summary>
    public async Task<AttemptResult<T>> TryQuery<T>(Func<Task<T>> query, IAuditContext auditContext = null, bool ignoreServiceState = false)
    {
        // Handle's parameters come in a different order from this method's: the flag comes before
        // the audit context. raiseError is left at its default of true, so an unauthorized failure
        // is rethrown from queries.
        var attemptResult = await Handle(query, ignoreServiceState, auditContext);

        return attemptResult;
    }

    /// <summary>
    /// It will try to run the command, online or not depending on the state of the connection
    /// And if it's not available, will produce a failed Attempt
    /// </summary>
    public async Task<AttemptResult> TryCommand(Func<Task> command, IAuditContext auditContext = null, bool ignoreServiceState = false, bool raiseError = true)
    {
        // Wrapping the command so it returns Unit lets commands share the generic query path in
        // Handle.
        var attemptResult = await Handle(
                                         async () =>
                                         {
                                             await command();
                                             return Unit.Default;
                                         },
                                         ignoreServiceState,
                                         auditContext,
                                         raiseError);

        return attemptResult;
    }

    private async Task<AttemptResult<T>> Handle<T>(Func<Task<T>> onlineAttempt, bool ignoreServiceState = false, IAuditContext auditContext = null, bool raiseError = true)
    {
        // These defaults describe a failed attempt with no status and a default(T) result. They
        // change only after onlineAttempt completes or in the HttpRequestException catch.
        var success = false;
        var dropLocalChanges = false;
        var result = default(T);

        var watch = Stopwatch.StartNew();
        HttpStatusCode? httpStatus = null;
        // Because | does not short-circuit, IsAvailable() is awaited even when ignoreServiceState
        // is true. The call runs if either operand is true.
        if (ignoreServiceState | await _serviceStatus.IsAvailable())
        {
            try
            {
                result = await onlineAttempt();
                httpStatus = HttpStatusCode.OK;
                success = true;
            }
            catch (HttpRequestException exception)
            {
                // The status code is read from the exception's Data under the StatusCode key. When
                // it is absent or of another type, the failure is logged without a status and
                // httpStatus stays null.
                if (exception.Data.Contains("StatusCode")
                    && exception.Data["StatusCode"] is HttpStatusCode statusCode)
                {
                    httpStatus = statusCode;

                    if (statusCode == HttpStatusCode.Forbidden)
                    {
                        // Only a 403 sets the drop-local-changes flag carried by the returned
                        // AttemptResult; every other status code leaves it false.
                        dropLocalChanges = true;
                        Logger.Warning($"Dropping local changes - {statusCode} {GetAuditLogString(auditContext)}");
                    }

                    // With an audit context, the message carries the context's operation details
                    // at information level; without one, the full exception is logged at warning
                    // level.
                    if (auditContext is not null)
                    {
                        Logger.Information($"Web data call failed - {statusCode} {GetAuditLogString(auditContext)}");
                    }
                    else
                    {
                        Logger.Warning(exception, "Web data call failed - " + exception.GetMessageRecursive());
                    }
                }
                else
                {
                    Logger.Warning(exception, $"Web data call failed - {exception.GetMessageRecursive()} {GetAuditLogString(auditContext)}");
                }
            }
            catch (AddBeforeUpdateException)
            {
                Logger.Information($"Web data call blocked by Add; {GetAuditLogString(auditContext)}");
            }
            catch (OperationCanceledException)
            {
            }
            catch (ArgumentNullException exception)
            {
                var inner = "Possibly due to failure while reading the headers of a broken response";
                Logger.Warning(exception, $"Web data call failed - {exception.Message}; {inner} {GetAuditLogString(auditContext)}");
            }
            catch (SynergyWebServiceException exception)
            {
                // A null Response or null Errors yields an empty error list here rather than a
                // NullReferenceException.
                var errors = string.Join(", ", exception.Response?.Errors ?? []);
                Logger.Warning(exception, $"Web data call failed - {exception.Message}; {errors} {GetAuditLogString(auditContext)}");
            }
            catch (NotAuthorizedException exception)
            {
                Logger.Warning(exception, "Web data call failed (unauthorized) - " + exception.Message + " " + GetAuditLogString(auditContext));

                // need to know this happened, unless the caller reads failures from the result
                if (raiseError)
                {
                    // The rethrow keeps the original stack, and the finally block still records an
                    // Error audit entry before the exception leaves Handle. Cancellations,
                    // including TaskCanceledException timeouts, are instead swallowed by the empty
                    // catch above and show up only as a failed result.
                    throw;
                }
            }
            catch (Exception exception)
            {
                // Anything not matched by the earlier catches is logged at error level with its
                // stack trace and becomes a failed result rather than propagating.
                var inner = "Code error " + exception.StackTrace;
                Logger.Error(exception, $"Web data call failed - {exception.Message}; {inner} {GetAuditLogString(auditContext)}");
            }
            finally
            {
                watch.Stop();
                // Every path that reaches this block is audited with the elapsed time, including
                // the NotAuthorizedException rethrow, which is audited as Error.
                var done = success
                               ? OperationResult.Success
                               : OperationResult.Error;
                AuditLog(auditContext, done, watch.Elapsed);
            }
        }
        else
        {
            // No call is made, so no elapsed time is recorded and the returned result is failed
            // with a null status.
            AuditLog(auditContext, OperationResult.NotAvailable);
        }

        // On failure the result is default(T), so callers must check success before using it.
        var pushResult = AttemptResult<T>.Create(success, result, null, httpStatus, dropLocalChanges);

        return pushResult;
    }

    private void AuditLog(IAuditContext auditContext, OperationResult logResult, TimeSpan? elapsed = null)
    {
        // Auditing is optional: a missing context or a disabled audit log makes this method a
        // no-op.
        if (auditContext is null || !Configuration.AuditLogEnabled)
        {
            return;
        }

        // A context without its own storage type is logged as Online.
        var logStorage = auditContext.Storage ?? StorageType.Online;
        try
        {
            // Errors are swallowed because AuditLog runs inside Handle's finally block, where a
            // throw would replace the pending result or the rethrown NotAuthorizedException.
            auditContext.Log(logStorage, logResult, elapsed);
        }
        catch
        {
            // no need to interrupt the regular flow
        }
    }

    private const string TelemetryIsOnlineKey = "online";

    private string GetAuditLogString(IAuditContext auditContext)
    {
        if (auditContext is null)
        {
            // The empty string keeps the interpolated log messages above well formed when no
            // context is given.
            return string.Empty;
        }

        return $"Op: {auditContext.Operation}, Mode: {auditContext.Mode}, Desc: {auditContext.GetDescriptor()}";
    }

    public IDisposable SetupPingingServiceAvailability(string webApiUrl, Func<HttpClient> httpClientFactory = null)
    {
        var impl = new PingingServiceAvailability(Timers.RetryRemoteServiceAvailability,
                                                  Timers.RetryServicePingAvailabilityWhenOffline,
                                                  Timers.ServicePingTimeout,
                                                  webApiUrl,
                                                  httpClientFactory);
        // Replacing the source keeps the same transformed stream, so the ForcedOffline rule,
        // transition logging and existing WhenServiceBecomesAvailable subscribers carry on with
        // ping results.
        _serviceStatus.SetSourceServiceAvailability(impl);

        // The pinger is returned as IDisposable, so the caller owns its lifetime and decides when
        // pinging stops.
        return impl;
    }

    /// <summary>
    /// Emits true once per offline-to-online transition and never emits false.
    /// </summary>
    public IObservable<bool> WhenServiceBecomesAvailable { get; }
}
