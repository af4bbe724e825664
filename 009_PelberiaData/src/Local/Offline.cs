/*
 * Runs local data calls behind an availability check and turns their outcome into an AttemptResult
 * with an audit entry. Initialize must run first: it builds the availability source, which polls
 * the local database, and the edge stream that signals when the service comes back. TryQuery and
 * TryCommand check availability and then go through Handle, which sorts exceptions into ordinary
 * errors and blocking ones. A blocking error latches UnrecoverableStateException, which forces the
 * status to false from then on and is attached to every later Handle result.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Data.Utils;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.Local.ServiceAvailability;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Synchronization;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Composition.ServiceAvailability;
using Serilog;


namespace Pelberia.Data.Local
{
    public class Offline : IOffline
    {
        internal IServiceAvailability ServiceStatus { get; set; }
        public IObservable<bool> WhenServiceBecomesAvailable { get; private set; }

        /// <summary>
        /// Once set it is never cleared, so this instance reports the service unavailable from then
        /// on.
        /// </summary>
        private Exception UnrecoverableStateException { get; set; }

        public bool IsConnected => ServiceStatus.LastStatus;
        public IObservable<bool> IsConnectedObservable => ServiceStatus.AsObservable();

        public void Initialize(ILocalDatabaseFactory localDatabaseFactory, IUserContext userContext)
        {
            var dbCheckService = new DatabaseCheckServiceAvailability(Timers.RetryLocalServiceAvailability, localDatabaseFactory, userContext); ;
            // The transform makes a recorded unrecoverable exception override any successful
            // database check.
            ServiceStatus = new TransformedServiceAvailability(dbCheckService, v => UnrecoverableStateException == null && v);

            var subject = new Subject<bool>();
            ServiceStatus
                .PairWithPrevious(ServiceStatus.LastStatus)
                .Select(pair =>
                {
                    // Example pairs (Previous, Current): (false, true) emits true; (true, true),
                    // (true, false) and (false, false) emit nothing.
                    var becomesTrue = !pair.PreviousValue && pair.CurrentValue;
                    if (becomesTrue)
                    {
                        Logger.Information("Synergy.Data.Local: service became available");
                    }
                    if (pair.PreviousValue && !pair.CurrentValue)
                    {
                        Logger.Information("Synergy.Data.Local: service became unavailable");
                    }
                    return becomesTrue;
                })
                .Where(isAvailable => isAvailable)
                .Subscribe(subject);

            // A Subject replays nothing, so subscribers see only availability edges that happen
            // after they subscribe.
            WhenServiceBecomesAvailable = subject;
        }

        public CancellationToken CancellationTokenSourceFactory()
        {
            // The source is not kept, so the timeout after Timers.ServiceTimeout is the only way
            // this token gets cancelled.
            var cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.CancelAfter(Timers.ServiceTimeout);
            return cancellationTokenSource.Token;
        }

        public async Task<AttemptResult<T>> TryQuery<T>(Func<Task<T>> query, IAuditContext auditContext = null)
        {
            if (!(await ServiceStatus.IsAvailable()))
            {
                // Returns without running the query, carrying the last recorded error, which
                // Handle also allows to be null.
                return new AttemptResult<T>() { Error = ServiceStatus.LastError };
            }

            return await Handle(query, auditContext);
        }

        public async Task<bool> TryCommand(Func<Task> command, IAuditContext auditContext = null)
        {
            if (!(await ServiceStatus.IsAvailable()))
            {
                return false;
            }

            // The command is wrapped as a query returning null so Handle's error handling and
            // audit apply. Only Success reaches the caller, but blocking LocalDbExceptions still
            // propagate.
            return (await Handle<object>(async () => { await command(); return null; }, auditContext)).Success;
        }

        private async Task<AttemptResult<T>> Handle<T>(Func<Task<T>> action, IAuditContext auditContext = null)
        {
            // Passed to SetStatus by blockingError as the time of the failure it records.
            var timeStamp = DateTime.Now;
            Exception error = null;
            // Marks the status unavailable, latches the exception and rethrows it. The caller of
            // Handle receives it after finally has written the audit entry.
            Action<Exception> blockingError = ex =>
            {
                ServiceStatus.SetStatus(timeStamp, false, ex);
                UnrecoverableStateException = ex;
                throw ex;
            };

            var success = false;
            var result = default(T);
            var watch = Stopwatch.StartNew();
            // A second availability check; when false, the throw inside try routes LastError
            // through the same catch blocks, and finally audits NotAvailable.
            var serviceStatus = await ServiceStatus.IsAvailable();

            try
            {
                if (!serviceStatus)
                {
                    throw ServiceStatus.LastError ??
                        new NotSupportedLocalDbException("Invalid LocalDb state.");
                }

                result = await action();
                success = true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation only logs: success stays false and error null, so the result
                // carries no error unless one was latched earlier.
                Logger.Information("Local data call cancelled.");
            }
            catch (NotSupportedLocalDbException exception)
            {
                // Recorded as an ordinary error without logging, and the service status is left
                // unchanged.
                error = exception;
            }

            catch (LocalDbException dbException)
            {
                // Every LocalDbException subtype lands here and blocks the instance.
                blockingError(dbException);
                Logger.Error(dbException, "Local data call failed");
            }

            catch (ObjectDisposedException exception)
            {
                Logger.Warning(exception, "Offline data call failed - " + exception.Message);
                // Only a message containing FileClosed becomes a blocking IOErrorLocalDbException;
                // any other ObjectDisposedException is logged and swallowed, leaving error null.
                if (exception.Message.Contains("FileClosed"))
                {
                    blockingError(new IOErrorLocalDbException("Local database not accessible.", exception));
                }
            }

            catch (Exception exception)
            {
                // Any other failure is returned as this call's error and does not affect
                // availability.
                error = exception;
                Logger.Error(exception, "Offline data call failed - " + exception.Message);
            }

            finally
            {
                watch.Stop();
                // A failed second availability check overrides both Success and Error with
                // NotAvailable.
                var auditResult = success ? OperationResult.Success : OperationResult.Error;
                if (!serviceStatus)
                {
                    auditResult = OperationResult.NotAvailable;
                }

                AuditLog(auditContext, auditResult, watch.Elapsed);
            }

            // A latched exception, even one from an earlier call, takes precedence over this
            // call's error; success and result still reflect this call.
            return AttemptResult<T>.Create(success, result, UnrecoverableStateException ?? error,
                null, false);
        }

        private void AuditLog(IAuditContext? auditContext, OperationResult logResult, TimeSpan? elapsed = null)
        {
            // Nothing is logged without a context or when auditing is disabled in Configuration.
            if (auditContext == null || Configuration.AuditLogEnabled == false)
            {
                return;
            }

            // A context with no storage type is logged as Offline storage.
            var storageType = auditContext.Storage ?? StorageType.Offline;
            try
            {
                // Failures inside the audit logger are swallowed so auditing never changes the
                // call's outcome.
                auditContext?.Log(storageType, logResult, elapsed);
            }
            catch
            {
                // ignored
            }
        }
    }
}
