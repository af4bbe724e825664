using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Utils;

namespace Pelberia.Data.Local;

/// <summary>
/// The offline gateway; call Initialize before using the other members.
/// </summary>
public interface IOffline
{
    /// <summary>
    /// Pushes a value when the remote service becomes available again.
    /// </summary>
    IObservable<bool> WhenServiceBecomesAvailable { get; }

    bool IsConnected { get; }

    IObservable<bool> IsConnectedObservable { get; }

    /// <summary>
    /// The central place where the CancellationTokens are decorated with the right policies when calling this
    /// methods. This method should not be used outside an Offline instance itself e.g. when a complex flow is
    /// being executed and the offline operations are producing a mess due to not caring about the availability
    /// of the service.
    /// </summary>
    /// <returns>A CancellationToken with the right policies configured.</returns>
    CancellationToken CancellationTokenSourceFactory();

    /// <summary>
    /// Returns an attempt result rather than throwing when the query cannot run.
    /// </summary>
    Task<AttemptResult<T>> TryQuery<T>(Func<Task<T>> query, IAuditContext auditContext = null);

    /// <summary>
    /// False means the command did not run.
    /// </summary>
    Task<bool> TryCommand(Func<Task> command, IAuditContext auditContext = null);

    void Initialize(ILocalDatabaseFactory localDatabaseFactory, IUserContext userContext);
}
/// <summary>
/// Access mode for opening a local database.
/// </summary>
public enum ConnectionMode
{
	Read,
	Write,
}
