using System.Net.Http;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Utils;

namespace Pelberia.Data.Web;

public interface IOnline
{
  IObservable<bool> ServiceStatus { get; }
  /// <summary>
  /// Setting this skips the online check before running work.
  /// </summary>
  bool NoCheck { get; set; }

  bool IsConnected { get; }

  /// <summary>
  /// Indicates if the service has become available. It also emits false when the service becomes unavailable.
  /// </summary>
  IObservable<bool> WhenServiceBecomesAvailable { get; }

  /// <summary>
  /// Provides a new cancellation token object to be used.
  /// </summary>
  CancellationToken CancellationTokenSourceFactory();

  /// <summary>
  /// Returns an attempt result instead of throwing; ignoreServiceState runs the query even when the
  /// service is marked unavailable.
  /// </summary>
  Task<AttemptResult<T>> TryQuery<T>(Func<Task<T>> query, IAuditContext auditContext = null, bool ignoreServiceState = false);
  /// <summary>
  /// With raiseError false, an unauthorized failure is returned as a failed result instead of thrown.
  /// </summary>
  Task<AttemptResult> TryCommand(Func<Task> command, IAuditContext auditContext = null, bool ignoreServiceState = false, bool raiseError = true);

  /// <summary>
  /// Sets up the operation for pinging the specific url. The observable emits true if the service can be connected to.
  /// </summary>
  IDisposable SetupPingingServiceAvailability(string webApiUrl, Func<HttpClient> httpClientFactory = null);
}
