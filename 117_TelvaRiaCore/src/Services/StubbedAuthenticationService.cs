/*
 * Wraps another authentication service and forwards every member to it except CurrentUser.
 * CurrentUser is returned as a copy whose team id is replaced by the fixed string and numeric ids
 * held in the constants below. Observables such as CurrentUserChanged and LoggedIn pass the inner
 * service's user objects through unchanged. GetUserTeamIdForAppStorage also asks the inner
 * service, so neither path sees the replaced team.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model;
using TelvaRia.Model.Services;
using Pelberia.Common.Security;
using IAuthenticationService = TelvaRia.Model.Services.IAuthenticationService;

namespace TelvaRia.Core.Services;

/// <summary>
/// Stubbed <see cref="IAuthenticationService" /> implementation.
/// Temporary replaces some fields of the user with data suitable for server context.
/// </summary>
public class StubbedAuthenticationService : IAuthenticationService
{
    private const string UserTeamId = "54457de0300969b132fd0769";
    private const uint UserTeamIid = 3159;

    private readonly IAuthenticationService _innerService;

    public StubbedAuthenticationService(IAuthenticationService authenticationService)
    {
        _innerService = authenticationService;
    }

    /// <summary>
    /// Builds a new User on every read, so two reads never return the same instance.
    /// </summary>
    public User? CurrentUser => CreateStubbedCurrentUser();

    public bool IsLoggedIn => _innerService.IsLoggedIn;

    public string? AccessToken => _innerService.AccessToken;

    public bool CanLoginWithSavedCredentials => _innerService.CanLoginWithSavedCredentials;
    
    public IObservable<User?> CurrentUserChanged => _innerService.CurrentUserChanged;

    /// <summary>
    /// Handlers are attached to the inner service's event itself; this wrapper keeps no handler
    /// list of its own.
    /// </summary>
    public event EventHandler<AccessTokenChangeEventArgs>? AccessTokenChanged
    {
        add => _innerService.AccessTokenChanged += value;
        remove => _innerService.AccessTokenChanged -= value;
    }

    public event EventHandler? AccessTokenExpired
    {
        add => _innerService.AccessTokenExpired += value;
        remove => _innerService.AccessTokenExpired -= value;
    }

    public IObservable<User> LoggedIn => _innerService.LoggedIn;
    
    public IObservable<Unit> LoggedOut => _innerService.LoggedOut;

    public EntityId GetUserTeamIdForAppStorage()
    {
        return _innerService.GetUserTeamIdForAppStorage();
    }

    public Task<User> Login(bool rememberMe, CancellationToken cancellationToken = new CancellationToken())
    {
        return _innerService.Login(rememberMe, cancellationToken);
    }

    public Task Logout()
    {
        return _innerService.Logout();
    }

    public void SetDataProvider(IDataProvider dataProvider)
    {
        _innerService.SetDataProvider(dataProvider);
    }

    private User? CreateStubbedCurrentUser()
    {
        var user = _innerService.CurrentUser;
        // A null inner user yields null rather than a stubbed user.
        if (user is null)
        {
            return null;
        }

        // Copies identity, name, password, role and admin flag, and Scopes are appended below;
        // only the team id comes from the constants.
        var clone = new User(user.Id, user.Username, new EntityId(UserTeamId, UserTeamIid))
        {
            FirstName = user.FirstName,
            LastName = user.LastName,
            Password = user.Password,
            Role = user.Role,
            IsAdmin = user.IsAdmin
        };

        clone.Scopes.AddRange(user.Scopes);

        return clone;
    }
}
