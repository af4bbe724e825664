/*
 * Decides database availability: false at once for an unauthenticated user, otherwise true only if
 * both integrity checks on the local database factory return without throwing.
 */
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local.ServiceAvailability;

internal class DatabaseChecker
{
    private readonly ILocalDatabaseFactory _localDatabaseFactory;
    private readonly IUserContext _userContext;

    public DatabaseChecker(ILocalDatabaseFactory localDatabaseFactory, IUserContext userContext)
    {
        _localDatabaseFactory = localDatabaseFactory;
        _userContext = userContext;
    }

    public Exception? LastError { get; internal set; }

    public Task<bool> CheckSuccessful(CancellationToken cancellation)
    {
        if (!_userContext.IsAuthenticated)
        {
            return Task.FromResult(false);
        }

        try
        {
            _localDatabaseFactory.IntegrityCheckSynced();
            _localDatabaseFactory.IntegrityCheckChanges();
            return Task.FromResult(true);
        }
        catch (TaskCanceledException) {}
        catch (Exception ex)
        {
            // Only failures other than cancellation are recorded, and a success does not reset
            // LastError, so it keeps the most recent failure.
            LastError = ex;
            Logger.Warning(ex, "DatabaseChecker.CheckSuccessful failed");
        }

        return Task.FromResult(false);
    }
}
