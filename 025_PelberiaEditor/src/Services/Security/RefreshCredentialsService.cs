using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Data.Web;

namespace Pelberia.Editor.Services.Security;

/// <summary>
/// Renews the signed-in user's session details and permissions.
/// </summary>
public interface IRefreshCredentialsOperation
{
    /// <summary>
    /// False when no user is signed in, the renewal failed, or the user lost access.
    /// </summary>
    Task<bool> RefreshAsync();
}

public class RefreshCredentialsOperation : IRefreshCredentialsOperation
{
    private readonly IAuthenticationService _authenticationService;

    public RefreshCredentialsOperation(IAuthenticationService authenticationService)
    {
        _authenticationService = authenticationService ?? throw new ArgumentNullException(nameof(authenticationService));
    }

    public Task<bool> RefreshAsync() => _authenticationService.Refresh();
}

/// <summary>
/// Started by being created: each time the service becomes reachable again (after an offline
/// start or a lost connection) the credentials are renewed, one renewal at a time.
/// </summary>
public class RefreshCredentialsService : ServiceBase
{
    public RefreshCredentialsService(IRefreshCredentialsOperation refreshCredentialsOperation, IOnline online)
    {
        online.WhenServiceBecomesAvailable
            .Select(_ => Observable.FromAsync(refreshCredentialsOperation.RefreshAsync))
            .Concat()
            .Subscribe()
            .DisposeWith(Disposables);
    }
}
