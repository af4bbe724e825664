/*
 * Publishes external token status as an observable; StartPeriodicCheck begins the checks.
 */
namespace Pelberia.Data;

public interface IExternalRefreshTokenCheckerService
{
    IObservable<ExternalTokenStatusEnum> ExternalTokenStatus { get; }
    Task StartPeriodicCheck();
}
