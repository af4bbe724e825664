/*
 * Wraps the Pelberia authentication service and tracks the current user in one BehaviorSubject,
 * which CurrentUser, IsLoggedIn and all three observables read. Login asks the inner service to
 * sign in, then uses the data provider and the new access token to fetch the user and pushes that
 * user to the subject. Logout signs out of the inner service, clears the provider's cache and
 * token, and pushes null. SetDataProvider has to be called before Login or Logout, because both
 * use the provider. Login turns failures into AuthenticationException messages and lets
 * cancellation pass through unchanged.
 */
using Serilog;
using TelvaRia.Model;
using TelvaRia.Model.Services;
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using Pelberia.Common.Security;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using System.Net;
using IAuthenticationService = TelvaRia.Model.Services.IAuthenticationService;
using IPelberiaAuthenticationService = Pelberia.Common.Security.IAuthenticationService;

namespace TelvaRia.Core.Services;

public class AuthenticationService : IAuthenticationService
{
    private readonly IPelberiaAuthenticationService _internalAuthService;
    private IDataProvider? _dataProvider;
    /// <summary>
    /// Starts as null, so CurrentUser is null and subscribers at once receive null until a login
    /// succeeds.
    /// </summary>
    private readonly BehaviorSubject<User?> _currentUserChangedSubject = new(null);

    public AuthenticationService(IPelberiaAuthenticationService authenticationService)
    {
        _internalAuthService = authenticationService;
    }

    public User? CurrentUser => _currentUserChangedSubject.Value;

    public bool IsLoggedIn => _currentUserChangedSubject.Value != null;

    public string? AccessToken => _internalAuthService.AccessToken;

    public bool CanLoginWithSavedCredentials => _internalAuthService.CanTryAutoLogin;

    /// <summary>
    /// Delivered on ReactiveUI's main thread scheduler, unlike LoggedIn and LoggedOut, which fire
    /// on whatever thread calls OnNext.
    /// </summary>
    public IObservable<User?> CurrentUserChanged => _currentUserChangedSubject.ObserveOn(RxApp.MainThreadScheduler);

    /// <summary>
    /// The subject replays its value, so subscribing while logged in yields the current user at
    /// once; nulls are filtered out.
    /// </summary>
    public IObservable<User> LoggedIn => _currentUserChangedSubject.Where(x => x is not null)!;

    /// <summary>
    /// Skip(1) drops the initial replayed value from subscription, whether a user or a null
    /// already held, so only a later transition to null reports a logout.
    /// </summary>
    public IObservable<Unit> LoggedOut => _currentUserChangedSubject.Skip(1).Where(x => x is null).Select(x => Unit.Default);

    public void SetDataProvider(IDataProvider dataProvider)
    {
        _dataProvider = dataProvider;
    }

    /// <summary>
    /// Handlers attach straight to the inner service, so it raises this event and this class never
    /// does.
    /// </summary>
    public event EventHandler<AccessTokenChangeEventArgs> AccessTokenChanged
    {
        add => _internalAuthService.AccessTokenChanged += value;
        remove => _internalAuthService.AccessTokenChanged -= value;
    }

    public event EventHandler AccessTokenExpired
    {
        add => _internalAuthService.AccessTokenExpired += value;
        remove => _internalAuthService.AccessTokenExpired -= value;
    }

    public async Task<User?> Login(bool rememberMe, CancellationToken cancellationToken = default)
    {
        try
        {
            // A false result is not an exception; control falls through to the Error check after
            // the try block.
            var success = await _internalAuthService.Login(rememberMe, cancellationToken);
            if (success)
            {
                var user = await _dataProvider.GetUserAndSetToken(_internalAuthService.AccessToken, cancellationToken);

                _currentUserChangedSubject?.OnNext(user);
                Log.Information("User {userId} with team id: {teamId} successfully logged in.", user.Id.Id, user.TeamId.Id);

                return user;
            }
        }
        catch (InvalidOperationException e)
        {
            // Only the inner exception is attached, and only when it is an HttpRequestException;
            // otherwise the new exception has no inner exception.
            throw new AuthenticationException("Unable to login. Please check your Internet connection. If the problem persists please contact Pelberia Support to identify the problem.", e.InnerException as HttpRequestException);
        }
        catch (HttpRequestException e) when (e.InnerException is WebException || e.InnerException is SocketException)
        {
            // Other HttpRequestExceptions fall through to the general catch below, which keeps the
            // original as the inner exception.
            throw new AuthenticationException("Unable to login. Please check your Internet connection.");
        }
        catch (OperationCanceledException)
        {
            // Rethrown as is so callers can tell cancellation apart from a failed login.
            throw;
        }
        catch (Exception e)
        {
            throw new AuthenticationException("Unable to login.", e);
        }

        // Reached only when the inner login returned false; an AccessToken error gets the clock
        // message, and any other error yields null.
        if (_internalAuthService.Error == AuthenticationError.AccessToken)
        {
            throw new AuthenticationException("Unable to login. Please ensure that your system clock is accurate. If so, please contact Pelberia Support to identify the problem.");
        }

        return null;
    }

    public async Task Logout()
    {
        await _internalAuthService.Logout(true);
        _dataProvider!.ClearCacheAndToken();
        // Pushing null fires LoggedOut and makes CurrentUserChanged emit null.
        _currentUserChangedSubject?.OnNext(null);
    }

    public EntityId GetUserTeamIdForAppStorage()
    {
        // Returns the default EntityId when no user is logged in.
        return CurrentUser?.TeamId ?? default;
    }
}
