/*
 * Tracks the application's login and offline state as a stream of state changes, and drives login,
 * logout, going online and access-token expiry through an authentication service and a data
 * provider. Every transition goes through NextAppState, which logs it and pushes an
 * ApplicationStateChange into a BehaviorSubject. Current and LastChangeReason read the latest
 * value of that subject, and Changed delivers only later changes. Login reads any saved offline
 * session, runs LoginCore with a caller callback, configures the data provider and publishes a
 * LogIn state. That first LogIn change also starts the token-expiry subscription, which forces a
 * logout. Login can also be blocked separately through counted DisableLogin handles.
 */
using Polly;
using Serilog.Core;
using Serilog.Events;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Security;
using Pelberia.Common;
using Pelberia.Infrastructure.Telemetry;
using Pelberia.Logger;
using System;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.App
{
    [LogAbbr("AppController")]
    public abstract class ApplicationControllerBase : IApplicationStateProvider, IApplicationControllerBase, IDisposable
    {
        /// <summary>
        /// Seeded with ApplicationStateChange.Empty so that Current and LastChangeReason can be
        /// read before any transition has happened.
        /// </summary>
        private readonly BehaviorSubject<ApplicationStateChange> _appState = new(ApplicationStateChange.Empty);
        /// <summary>
        /// Holds the number of DisableLogin handles that have not been disposed yet; login counts
        /// as enabled only while this is zero.
        /// </summary>
        private readonly BehaviorSubject<int> _loginDisabled = new(0);
        protected readonly Lazy<IBaseballAuthenticationService> _bbAuthService;
        /// <summary>
        /// Set by the first CanTryAutoLogin call, so auto-login is offered at most once for each
        /// controller instance.
        /// </summary>
        private bool _hasTriedAutoLogin = false;
        private readonly Lazy<Data.Provider.IBaseballDataProvider> _dataProvider;
        protected readonly IOfflineConfiguration _offlineConfig;
        protected readonly CompositeDisposable _disposables = new();

        protected ApplicationControllerBase(
            Lazy<Data.Provider.IBaseballDataProvider> dataProvider,
            Lazy<IBaseballAuthenticationService> bbAuthService,
            IOfflineConfiguration offlineConfig)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            _bbAuthService = bbAuthService ?? throw new ArgumentNullException(nameof(bbAuthService));
            _offlineConfig = offlineConfig ?? throw new ArgumentNullException(nameof(offlineConfig));

            // Waits for the first LogIn change (Take(1)) before touching bbAuthService.Value, so
            // the lazy service is not resolved during construction. After that, each
            // AccessTokenExpired event runs OnAccessTokenExpired. The subscription lives until
            // _disposables is disposed.
            Changed
                .Where(x => x.Reason == ApplicationStateChangeReason.LogIn)
                .Take(1)
                .SelectMany(_ => Observable.FromEventPattern(
                    v => bbAuthService.Value.AccessTokenExpired += v,
                    x => bbAuthService.Value.AccessTokenExpired -= x))
                .ReportErrorAndRetry()
                .SelectMany(_ => Observable.FromAsync(OnAccessTokenExpired))
                .Subscribe()
                .DisposeWith(_disposables);
        }

        /// <summary>
        /// Both Dispose() and the finalizer dispose _disposables, whatever the disposing flag says.
        /// </summary>
        protected virtual void Dispose(bool disposing) => _disposables.Dispose();
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        ~ApplicationControllerBase() => Dispose(disposing: false);

        public IApplicationStateProvider State => this;

        /// <summary>
        /// A BehaviorSubject replays its latest value to each new subscriber; Skip(1) drops that
        /// replay, so subscribers see only the changes made after they subscribe.
        /// </summary>
        public IObservable<ApplicationStateChange> Changed => _appState.Skip(1);

        ApplicationState IApplicationStateProvider.Current => _appState.Value.New;

        ApplicationStateChangeReason IApplicationStateProvider.LastChangeReason => _appState.Value.Reason;

        protected ApplicationState NextAppState(ApplicationState newState, ApplicationStateChangeReason reason)
        {
            // Changes with the ExceptionHandled reason are published without being logged.
            if (reason != ApplicationStateChangeReason.ExceptionHandled)
            {
                var prevState = State.Current;
                // Uses record value equality. If the state is unchanged, the change is logged as a
                // bare event instead of as a transition.
                if (newState.Equals(prevState))
                {
                    this.LogInformation("Program", "New event: {AppStateChangeReason}", new object[] { reason });
                }
                else
                {
                    this.LogInformation("Program", "App state changed from {PrevAppState} to {NewAppState} because of {AppStateChangeReason}.", new object[] { prevState, newState, reason });
                }
            }

            // Published even when the state is equal to the previous one, so subscribers also
            // receive changes where only the reason differs.
            _appState.OnNext(new ApplicationStateChange(newState, reason));

            return newState;
        }

        /// <summary>
        /// Any flag that is not passed falls back to its default instead of keeping its current
        /// value. For example, NextAppOfflineState(true) clears SwitchingToOffline and sets
        /// OfflineSyncComplete to null, while the User is carried over from the current state.
        /// </summary>
        protected ApplicationState NextAppOfflineState(
            bool offline,
            bool switchingToOffline = false,
            bool switchingToCloud = false,
            bool syncingToCloud = false,
            bool? offlineSyncComplete = null,
            bool accessTokenExpired = false,
            ApplicationStateChangeReason reason = ApplicationStateChangeReason.None)
        {
            return NextAppState(State.Current with
            {
                Offline = offline,
                SwitchingToOffline = switchingToOffline,
                SwitchingToCloud = switchingToCloud,
                SyncingToCloud = syncingToCloud,
                OfflineSyncComplete = offlineSyncComplete,
                AccessTokenExpired = accessTokenExpired
            }, reason);
        }

        public string AccessToken => _bbAuthService.Value.AccessToken;

        public bool RememberMe => State.Current.Offline || _bbAuthService.Value.CanTryAutoLogin;

        public bool IsLoginEnabled => State.Current.User == null && _loginDisabled.Value == 0;

        /// <summary>
        /// Keeps login disabled until the returned handle is disposed; handles may overlap.
        /// </summary>
        public IDisposable DisableLogin()
        {
            // Counts handles instead of using a flag. For example, two overlapping handles take
            // the count 0→1→2; disposing one of them leaves 1, so login stays disabled until the
            // second handle is disposed.
            _loginDisabled.OnNext(_loginDisabled.Value + 1);
            return Disposable.Create(() => _loginDisabled.OnNext(_loginDisabled.Value - 1));
        }

        /// <summary>
        /// Emits again whenever the state or the disable count changes, but the value it emits is
        /// recomputed from IsLoginEnabled. Skip(1) drops the first combined value, and
        /// DistinctUntilChanged passes on only real flips of the result.
        /// </summary>
        public IObservable<bool> IsLoginEnabledChanged => State.Changed.StartWithDefault()
            .CombineLatest(_loginDisabled.Select(v => v > 0))
            .Skip(1)
            .Select(_ => IsLoginEnabled)
            .DistinctUntilChanged();

        public async Task<bool> CanTryAutoLogin()
        {
            if (_hasTriedAutoLogin)
                return false;
            _hasTriedAutoLogin = true;

            // Returns true when the app is currently offline or the auth service reports that it
            // can auto-login.
            if (RememberMe || _bbAuthService.Value.CanTryAutoLogin)
                return true;

            if (!_offlineConfig.CanStartOffline)
                return false;

            // Without that, only a saved offline session in Auto mode allows auto-login. A missing
            // or unreadable file reads as null, so the method returns false.
            var offlineState = await OfflineSessionState.TryReadOfflineSessionState(_offlineConfig.AppOfflineStateFolder);

            return offlineState?.Mode == OfflineDataMode.Auto;
        }

        public virtual async Task<ApplicationState> Login(bool rememberMe, Func<ApplicationState, Task<ApplicationState>> callback)
        {
            OfflineSessionState offlineState = null;
            bool forceLocalLogin = false;

            // If offline start is allowed and a saved session exists, the local database is
            // prepared for the last user before login. The auth service is put offline when the
            // saved mode is Auto. forceLocalLogin records this so that a failed login resets the
            // data provider.
            if (_offlineConfig.CanStartOffline)
            {
                offlineState = await OfflineSessionState.TryReadOfflineSessionState(_offlineConfig.AppOfflineStateFolder);
                if (offlineState != null)
                {
                    _dataProvider.Value.InitializeLocalDatabase(
                        offlineState.LastLoggedInUserId,
                        offlineState.LastLoggedInUserName,
                        offlineState.Mode == OfflineDataMode.Auto);
                    _bbAuthService.Value.Offline = offlineState.Mode == OfflineDataMode.Auto;
                    forceLocalLogin = true;
                }
            }

            try
            {
                // The first attempt does not force an online login. If that login came back
                // offline but the caller's callback produced an online state, LoginCore runs again
                // with forceOnline set and the same callback.
                var loginState = await LoginCore(rememberMe, false, async loginState =>
                {
                    var newState = await callback(loginState);

                    if (loginState.Offline && newState.Online)
                    {
                        newState = await LoginCore(rememberMe, true, callback);
                    }

                    return newState;
                });

                await ConfigureDataProvider(loginState.User, loginState.Offline);
                TelemetryAuthEvents.TrackLogin();

                this.LogInformation(
                    "Authentication",
                    "{UserRole} {Username} logged in {OfflineMode}",
                    new object[]
                    {
                        loginState.User.Role,
                        loginState.User.Username,
                        loginState.Offline ? "offline" : "online"
                    });

                // Publishes only after the data provider has been configured for the user, so
                // LogIn subscribers, such as the token-expiry hook, see a ready provider.
                return NextAppState(loginState, ApplicationStateChangeReason.LogIn);
            }
            catch (Exception ex)
            {
                if (forceLocalLogin)
                {
                    // Undoes the local-database setup done above by configuring the provider with
                    // no user and online mode.
                    await ConfigureDataProvider(null, false);
                }
                
                // Rethrows the original exception with its stack trace intact.
                ExceptionDispatchInfo.Capture(ex).Throw();

                // Unreachable
                throw;
            }
        }

        /// <summary>
        /// Every failure path clears the refresh token before the exception goes on to the caller:
        /// a login that throws, a login that returns no user (LoginFailedException carrying the
        /// service's Error), or a callback that throws.
        /// </summary>
        private async Task<ApplicationState> LoginCore(bool rememberMe, bool forceOnline, Func<ApplicationState, Task<ApplicationState>> callback)
        {
            User user;
            bool offline;
            try
            {
                (user, offline) = await _bbAuthService.Value.Login(rememberMe, forceOnline);
            }
            catch
            {
                _bbAuthService.Value.ClearRefreshToken();
                throw;
            }

            if (user == null)
            {
                _bbAuthService.Value.ClearRefreshToken();
                throw new LoginFailedException(_bbAuthService.Value.Error);
            }

            var newState = new ApplicationState(user, offline);
            try
            {
                // The callback may replace the state, for example with one that has switched
                // online.
                newState = await callback(newState);
            }
            catch
            {
                _bbAuthService.Value.ClearRefreshToken();
                throw;
            }

            return newState;
        }

        /// <summary>
        /// Re-authenticates the current user online while switching from offline to cloud. The auth
        /// service is marked online first. With no logged-in user, the method throws a cancelled
        /// OperationCanceledException.
        /// </summary>
        protected async Task<User> LogInToGoOnline()
        {
            _bbAuthService.Value.Offline = false;
            var prevUser = State.Current.User;
            if (prevUser == null)
            {
                throw new OperationCanceledException("Cannot switch to cloud because there is no logged in user.", new CancellationToken(true));
            }
            // Retries once, after 2 seconds, only for connection failures that are not timeouts.
            // ExecuteAndCaptureAsync captures the exception instead of throwing it.
            var authResult = await Policy.Handle<Exception>(ex => ex.IsConnectionFailed() && !ex.IsTimeout())
                .WaitAndRetryAsync(1, _ => TimeSpan.FromSeconds(2))
                .ExecuteAndCaptureAsync(() => _bbAuthService.Value.Login(true, forceOnline: true));

            // The error is the captured exception or, when login returned no user, a
            // LoginFailedException. The ?? operator means Result is read only when no exception
            // was captured.
            var error = authResult.FinalException ?? (authResult.Result.user == null ? new LoginFailedException(_bbAuthService.Value.Error) : null);
            // A successful login with a different username is treated as a failure: that session
            // is logged out and an AccountMismatchException is raised.
            if (error == null && authResult.Outcome == OutcomeType.Successful && prevUser.Username != authResult.Result.user.Username)
            {
                await _bbAuthService.Value.Logout();
                error = new AccountMismatchException("Cannot go online because user logged in with different account.");
            }

            // On any error, the auth service goes back to offline mode with its refresh token
            // cleared, so the app stays in its offline session.
            if (error != null)
            {
                _bbAuthService.Value.ClearRefreshToken();
                _bbAuthService.Value.Offline = true;
                throw error;
            }

            this.LogInformation("OfflineData", "Logged in to go online with user {UserName}.", new object[] { authResult.Result.user.Username });
            return authResult.Result.user;
        }

        /// <summary>
        /// Does nothing when no user is logged in and throws when the app is offline. Otherwise it
        /// publishes LoggingOut with the current state, resets the data provider, signs out, clears
        /// the refresh token and finally publishes the empty state.
        /// </summary>
        public async Task Logout()
        {
            if (State.Current.User == null) return;
            if (State.Current.Offline)
            {
                throw new InvalidOperationException("Logout offline is not allowed.");
            }

            TelemetryAuthEvents.TrackLogout();
            NextAppState(State.Current, ApplicationStateChangeReason.LoggingOut);
            await ConfigureDataProvider(null, false);

            await _bbAuthService.Value.TryLogout();
            _bbAuthService.Value.ClearRefreshToken();

            NextAppState(ApplicationState.Empty, ApplicationStateChangeReason.LoggedOut);
        }

        /// <summary>
        /// Ignored when there is no user or the app is offline. It follows the same two-step
        /// LoggingOut/LoggedOut sequence as Logout, but marks AccessTokenExpired in both states and
        /// does not call the service's logout.
        /// </summary>
        protected virtual async Task OnAccessTokenExpired()
        {
            if (State.Current.User == null || State.Current.Offline)
                return;

            NextAppState(State.Current with { AccessTokenExpired = true }, ApplicationStateChangeReason.LoggingOut);
            await ConfigureDataProvider(null, false, accessTokenExpired: true);
            NextAppState(ApplicationState.Empty with { AccessTokenExpired = true }, ApplicationStateChangeReason.LoggedOut);
        }

        /// <summary>
        /// Keeps the auth service's Offline flag in step with the data provider's mode. This base
        /// version ignores accessTokenExpired.
        /// </summary>
        protected virtual Task ConfigureDataProvider(User user, bool offline, bool accessTokenExpired = false)
        {
            _bbAuthService.Value.Offline = offline;
            return _dataProvider.Value.Configure(user, offline);
        }
    }
}
