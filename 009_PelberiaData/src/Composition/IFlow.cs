/*
 * Declares the entry points that combine offline and online storage for reads and writes. A query
 * supplies offline and online task factories, each given a cancellation token, and a callback that
 * receives the query results for an offline update. The larger overloads add an optional merge
 * step for offline changes and an optional publish callback. A command supplies a change store, an
 * action on that store, online and offline tasks, and an optional audit context.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;

namespace Pelberia.Data.Composition;

public interface IFlow
{
	/// <summary>
	/// callerName defaults to the calling member's name through CallerMemberName unless it is
	/// passed explicitly.
	/// </summary>
	Task<T> ProcessQuery<T>(Func<CancellationToken, Task<T>> offlineTsk,
		Func<CancellationToken, Task<T>> onlineTsk,
		Func<Flow.QueryResults<T>, Task> offlineUpdate,
		CancellationToken cancellation = default,
		bool ignoreNotAuthorizedExceptions = false,
		[CallerMemberName] string callerName = "");

	Task<T> ProcessQuery<T>(Func<CancellationToken, Task<T>> offlineTsk,
		Func<CancellationToken, Task<T>> onlineTsk,
		Func<Flow.QueryResults<T>, Task> offlineUpdate,
		Func<Flow.QueryContext<T>, Task<T>> mergeOfflineChanges = null,
		CancellationToken cancellation = default,
		bool ignoreNotAuthorizedExceptions = false,
		[CallerMemberName] string callerName = "");

	/// <summary>
	/// publishChanges is a synchronous Action, while the offline update and merge callbacks both
	/// return tasks.
	/// </summary>
	Task<T> ProcessQuery<T>(Func<CancellationToken, Task<T>> offlineTsk,
        Func<CancellationToken, Task<T>> onlineTsk,
        Func<Flow.QueryResults<T>, Task> offlineUpdate,
        Func<Flow.QueryContext<T>, Task<T>> mergeOfflineChanges = null,
        Action<Flow.QueryResults<T>> publishChanges = null,
        CancellationToken cancellation = default,
        bool ignoreNotAuthorizedExceptions = false,
        [CallerMemberName] string callerName = "");

	/// <summary>
	/// changeStoreAction yields a sequence of strings, the same type that the Register methods of
	/// IChangesStore return.
	/// </summary>
	Task ProcessCommand<T>(IChangesStore<T> changeStore,
		Func<Task<System.Collections.Generic.IEnumerable<string>>> changeStoreAction,
		Func<Task> onlineTsk,
		Func<Task> offlineTsk,
		IAuditContext auditContext = null,
		[CallerMemberName] string callerName = "");
}
