/*
 * Runs data queries and commands against both the online API and the local store through the
 * injected IOnline and IOffline services. A query requests the local read first and then tries the
 * online call. An online success is returned at once while the local store is refreshed in the
 * background; otherwise the local result is used, and if neither worked a NoDataServicesException
 * is thrown. A command records the change locally, sends it online, and then applies it locally
 * and drops the recorded change depending on the outcome. Every public query overload reaches one
 * private routine, tagged with a description built from the result type and the caller name.
 */
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelberia.Data.Composition
{
    public class Flow : IFlow
    {
        private readonly IOffline _offline;
        private readonly IOnline _online;

        public Flow(IOnline online, IOffline offline)
        {
            _online = online ?? throw new ArgumentNullException(nameof(online));
            _offline = offline ?? throw new ArgumentNullException(nameof(offline));
        }
        
        /// <summary>
        /// This overload does no merging and no change publishing. The caller name comes from the
        /// compiler, so a call from a method Load with T = List&lt;string&gt; is described as
        /// "[String]::Load".
        /// </summary>
        public async Task<T> ProcessQuery<T>(Func<CancellationToken, Task<T>> offlineTsk, Func<CancellationToken, Task<T>> onlineTsk, Func<QueryResults<T>, Task> offlineUpdate, CancellationToken cancellation = default, bool ignoreNotAuthorizedExceptions = false, [CallerMemberName] string callerName = "")
        {
            var desc = GetNearestTypeName<T>() + "::" + callerName;
            var result = await ProcessQuery<T>(offlineTsk, onlineTsk, offlineUpdate, null, desc, cancellation, ignoreNotAuthorizedExceptions).ConfigureAwait(false);
            return result.Result;
        }
        
        /// <summary>
        /// Forwards every argument, with publishChanges set to null, to the overload below. The
        /// explicit caller name overrides CallerMemberName there, so an empty callerName with T =
        /// int gives "Int32::ProcessQuery".
        /// </summary>
        public Task<T> ProcessQuery<T>(Func<CancellationToken, Task<T>> offlineTsk, Func<CancellationToken, Task<T>> onlineTsk, Func<QueryResults<T>, Task> offlineUpdate, Func<QueryContext<T>, Task<T>> mergeOfflineChanges = null, CancellationToken cancellation = default, bool ignoreNotAuthorizedExceptions = false, string callerName = "")
        {
            // mergeOfflineChanges is accepted but never used here. The description passed is the
            // caller name, or the method name when none is given.
            return ProcessQuery(offlineTsk, onlineTsk, offlineUpdate, mergeOfflineChanges, null, cancellation, ignoreNotAuthorizedExceptions, string.IsNullOrEmpty(callerName) ? nameof(ProcessQuery) : callerName);
        }

        /// <summary>
        /// When mergeOfflineChanges is given, its return value replaces the query result. It
        /// receives the whole QueryContext, so it can see whether the data came from online or
        /// offline.
        /// </summary>
        public async Task<T> ProcessQuery<T>(Func<CancellationToken, Task<T>> offlineTsk, Func<CancellationToken, Task<T>> onlineTsk, Func<QueryResults<T>, Task> offlineUpdate, Func<QueryContext<T>, Task<T>> mergeOfflineChanges = null, Action<QueryResults<T>> publishChanges = null, CancellationToken cancellation = default, bool ignoreNotAuthorizedExceptions = false, [CallerMemberName] string callerName = "")
        {
            var desc = GetNearestTypeName<T>() + "::" + callerName;
            var result = await ProcessQuery(offlineTsk, onlineTsk, offlineUpdate, publishChanges, desc, cancellation, ignoreNotAuthorizedExceptions).ConfigureAwait(false);
            var query = result.Result;
            if (mergeOfflineChanges != null)
            {
                cancellation.ThrowIfCancellationRequested(); // The execution of previous code might have been cancelled and thus the query context might be in an invalid state.
                return await mergeOfflineChanges(result).ConfigureAwait(false);
            }

            return query;
        }

        /// <summary>
        /// The offline read is requested before the online call and only awaited later, on
        /// whichever path needs it.
        /// </summary>
        private async Task<QueryContext<T>> ProcessQuery<T>(Func<CancellationToken, Task<T>> offlineTsk, Func<CancellationToken, Task<T>> onlineTsk, Func<QueryResults<T>, Task> offlineUpdate, Action<QueryResults<T>> publishChanges, string description, CancellationToken cancellation = default, bool ignoreNotAuthorizedExceptions = false)
        {
            var offlineQuery = _offline.TryQuery(() => offlineTsk(cancellation));

            cancellation.ThrowIfCancellationRequested();
            
            // Online data is used only when there was no network failure and the attempt reports
            // success. Any other outcome falls through to the offline result.
            var (onlineQueryResult, networkFailure) = await _online.ExecuteQuery(onlineTsk, description, ignoreNotAuthorizedExceptions, cancellation);
            
            if (!networkFailure && onlineQueryResult.Success)
            {
                // Whatever servicing that refresh the local cache should happen outside of current acquired lock as long it doesn't modify API data.
                Task.Run(() => _offline.TryCommand(async () =>
                {
                    // The offline attempt is awaited first so that its Result is available, and
                    // both attempts are then handed to offlineUpdate and to publishChanges.
                    await offlineQuery.ConfigureAwait(false);
                    await offlineUpdate(new QueryResults<T>(onlineQueryResult, offlineQuery.Result)).ConfigureAwait(false);
                    publishChanges?.Invoke(new QueryResults<T>(onlineQueryResult, offlineQuery.Result));

                }), cancellation).Forget(ex => Log.Error(ex, "Failed to update offline store with online query results"));

                // Returns without waiting for the background refresh. A failure there is only
                // logged, and the token given to Task.Run prevents the refresh from starting if
                // cancellation was already requested.
                return new QueryContext<T>(true, false, onlineQueryResult.Result);
            }

            // A cancelled query throws here rather than falling back to local data.
            cancellation.ThrowIfCancellationRequested();
            
            await offlineQuery.ConfigureAwait(false);
            // On the offline fallback, OnlineSuccess is false and OfflineSuccess is true. If the
            // offline attempt failed too, the query ends in the exception below.
            if (offlineQuery.Result.Success)
            {
                return new QueryContext<T>(false, true, offlineQuery.Result.Result);
            }

            throw new NoDataServicesException("Data services are not available.");
        }

        /// <summary>
        /// The change is registered in the change store before the online call, and the online call
        /// is made whatever the registration outcome.
        /// </summary>
        public async Task ProcessCommand<T>(IChangesStore<T> changeStore, Func<Task<IEnumerable<string>>> changeStoreAction, Func<Task> onlineTsk, Func<Task> offlineTsk, IAuditContext auditContext = null, [CallerMemberName] string callerName = "")
        {
            var registerChange = await _offline.TryQuery(changeStoreAction, auditContext?.UseFor(StorageType.Transient, operation: OperationType.Register)).ConfigureAwait(false);
            var changeIds = registerChange.Result;
            var desc = GetNearestTypeName<T>() + "::" + callerName;
            var onlineResult = await _online.ExecuteCommand(onlineTsk, auditContext, desc);
            // If registration succeeded and the online call succeeded, offlineTsk runs and the
            // change ids are dropped. If the online call failed with DropLocalChanges, the ids are
            // dropped and offlineTsk is skipped. If it failed otherwise, the ids stay in the
            // change store.
            if (registerChange.Success)
            {
                if (onlineResult.Success)
                {
                    await _offline.TryCommand(offlineTsk, auditContext).ConfigureAwait(false);
                }

                if (onlineResult.Success || onlineResult.DropLocalChanges)
                {
                    await _offline.TryCommand(() => changeStore.DropChanges(changeIds), auditContext?.UseFor(StorageType.Transient, operation: OperationType.Delete)).ConfigureAwait(false);
                }
            }

            // Throws only when the change was kept nowhere: the online command failed without
            // DropLocalChanges and the local registration failed as well. A failed registration
            // followed by a successful online call raises nothing.
            if (!onlineResult.Success && !onlineResult.DropLocalChanges && !registerChange.Success)
            {
                throw new DataLostLocalDbException("Failed to store local changes.", registerChange.Error);
            }
        }

        /// <summary>
        /// For List&lt;X&gt; or IEnumerable&lt;X&gt; this returns "[X]". Any other type gives its
        /// plain Name, so Dictionary&lt;string,int&gt; gives "Dictionary`2" and string[] gives
        /// "String[]".
        /// </summary>
        private static string GetNearestTypeName<T>()
        {
            if (!IsSomeKindOfGenericCollection<T>())
            {
                return typeof(T).Name;
            }
            return "[" + typeof(T).GetGenericArguments().First().Name + "]";
        }

        /// <summary>
        /// Only these two exact generic definitions match, so ICollection&lt;X&gt; or arrays are
        /// named like ordinary types.
        /// </summary>
        private static bool IsSomeKindOfGenericCollection<T>()
        {
            return typeof(T).IsGenericType &&
                   (
                       typeof(T).GetGenericTypeDefinition() == typeof(IEnumerable<>) ||
                       typeof(T).GetGenericTypeDefinition() == typeof(List<>)
                   );
        }

        /// <summary>
        /// Carries both attempt results to offlineUpdate and publishChanges, so they can tell which
        /// side succeeded.
        /// </summary>
        public class QueryResults<T>
        {
            public QueryResults(AttemptResult<T> onlineResult, AttemptResult<T> offlineResult)
            {
                OnlineResult = onlineResult;
                OfflineResult = offlineResult;
            }

            public AttemptResult<T> OnlineResult { get; }
            public AttemptResult<T> OfflineResult { get; }
        }

        /// <summary>
        /// Contexts built in this class always have exactly one flag set: (true, false) for online
        /// data and (false, true) for local data.
        /// </summary>
        public class QueryContext<T>
        {
            public T Result { get; }
            public bool OnlineSuccess { get; }
            public bool OfflineSuccess { get; }

            public QueryContext(bool onlineSuccess, bool offlineSuccess, T result)
            {
                OnlineSuccess = onlineSuccess;
                OfflineSuccess = offlineSuccess;
                Result = result;
            }
        }
    }
}
