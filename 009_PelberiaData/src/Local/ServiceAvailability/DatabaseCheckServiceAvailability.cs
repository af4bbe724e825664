/*
 * Tracks whether the local database is usable and publishes that as an observable bool. The first
 * await of the lazy status runs one database check. It wraps the result in an expiring value that
 * rechecks with the same checker, and subscribes the behavior subject to it, so subscribers and
 * LastStatus see what that value publishes. A user-context change only raises a flag, and the next
 * IsAvailable call then runs a fresh check outside that schedule. Errors live in the checker,
 * which SetStatus also writes to.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Data.Composition.ServiceAvailability;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.Utils;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local.ServiceAvailability;

internal class DatabaseCheckServiceAvailability : IServiceAvailability
{
    private readonly IUserContext _userContext;
    private readonly AsyncLazy<ExpiringValue<bool>> _lastServiceStatus;
    /// <summary>
    /// Starts at false, so LastStatus and new subscribers see false until the expiring value first
    /// pushes into it.
    /// </summary>
    private readonly BehaviorSubject<bool> _serviceAvailabilityStream;
    private readonly DatabaseChecker _dbChecker;
    /// <summary>
    /// Set by user-context changes and cleared by IsAvailable, both under _refreshSyncRoot.
    /// </summary>
    private bool _shouldRefresh;
    private readonly IDisposable _userContextSubscription;

    public Exception? LastError
    {
        get => _dbChecker.LastError;
        set => _dbChecker.LastError = value;
    }
    private readonly object _refreshSyncRoot = new();

    public DatabaseCheckServiceAvailability(TimeSpan serviceStatusRefresh, ILocalDatabaseFactory localDatabaseFactory, IUserContext userContext)
    {
        _userContext = userContext;
        _dbChecker = new DatabaseChecker(localDatabaseFactory, userContext);
        _serviceAvailabilityStream = new BehaviorSubject<bool>(false);
        _lastServiceStatus = new AsyncLazy<ExpiringValue<bool>>(
            () => InitializeLastStatus(_dbChecker, serviceStatusRefresh)
        );

        _userContextSubscription = 
            Observable
            .FromEvent(h => _userContext.Changed += h, h => _userContext.Changed -= h)
            .Subscribe(_ =>
            {
                lock (_refreshSyncRoot)
                {
                    _shouldRefresh = true;
                }});
    }

    private async Task<ExpiringValue<bool>> InitializeLastStatus(DatabaseChecker dbChecker, TimeSpan serviceStatusRefresh)
    {
        var available = (await dbChecker.CheckSuccessful(default));
        var isAvailable = ExpiringValue<bool>.CreateWithValueFactory(serviceStatusRefresh, available, dbChecker.CheckSuccessful);

        isAvailable.Subscribe(_serviceAvailabilityStream);

        return isAvailable;
    }

    public async Task<bool> IsAvailable()
    {
        var serviceStatus = await _lastServiceStatus;

        // The flag is read and cleared in one locked step, so when two calls race after a change,
        // only one rechecks. The check itself runs after the lock because C# does not allow await
        // inside a lock statement.
        lock (_refreshSyncRoot)
        {
            if (!_shouldRefresh)
            {
                return serviceStatus.Value;
            }
            
            _shouldRefresh = false; 
        }
        
        serviceStatus.Set(DateTime.Now, await _dbChecker.CheckSuccessful(default));

        return serviceStatus.Value;
    }

    public bool LastStatus => _serviceAvailabilityStream.Value;

    public async void SetStatus(DateTime timeStamp, bool available, Exception? error = null)
    {
        (await _lastServiceStatus).Set(timeStamp, available);

        // Assigned even when error is null, so setting a status without an error clears the
        // previous one.
        LastError = error;
    }

    public async void Dispose()
    {
        // Only awaits a value that already exists, so disposing never triggers a first database
        // check.
        if (_lastServiceStatus.IsValueCreated)
        {
            (await _lastServiceStatus).Dispose();
        }
        _userContextSubscription.Dispose();
    }

    public IDisposable Subscribe(IObserver<bool> observer)
    {
        // A new observer receives the subject's current value at once, then every later value.
        return _serviceAvailabilityStream.Subscribe(observer);
    }
}
