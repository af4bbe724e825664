/*
 * Login state and the access token, with observables for user changes, login and logout, and
 * events for token change and expiry.
 */
namespace TelvaRia.Model.Services;

using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Security;

public interface IAuthenticationService
{
    User CurrentUser { get; }

    bool IsLoggedIn { get; }

    string AccessToken { get; }

    bool CanLoginWithSavedCredentials { get; }

    IObservable<User> CurrentUserChanged { get; }

    IObservable<User> LoggedIn { get; }

    IObservable<Unit> LoggedOut { get; }

    event EventHandler<AccessTokenChangeEventArgs> AccessTokenChanged;

    event EventHandler AccessTokenExpired;

    /// <summary>
    /// Takes an IDataProvider, whose GetUserAndSetToken accepts an access token.
    /// </summary>
    void SetDataProvider(IDataProvider dataProvider);

    Task<User> Login(bool rememberMe, CancellationToken cancellationToken = default);

    Task Logout();

    EntityId GetUserTeamIdForAppStorage();
}
