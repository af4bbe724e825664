/*
 * Decorates an IAuthenticationService so the app can keep working with no connection. The
 * constructor registers a refresh interceptor and subscribes to the inner token events, and puts
 * both undo actions in one CompositeDisposable that Dispose releases. Each member reads the
 * settable Offline flag when it is called. While the flag is true, Refresh is answered locally,
 * inner refresh attempts are marked handled and failed, token events are swallowed and Error reads
 * None. While it is false, calls and events pass through unchanged. Login, InterceptRefresh,
 * ClearRefreshToken and the token values are delegated whatever the flag says.
 */
using System.Reactive.Disposables;
using Pelberia.Common.Security;

namespace Pelberia.Baseball.Data.Offline
{
    /// <summary>
    /// Wraps a web authentication service. While <see cref="Offline"/> is <c>true</c>, token refresh is
    /// reported as successful without contacting the web service, token events are not forwarded and
    /// logging out is rejected; when <see cref="Offline"/> is <c>false</c>, calls delegate to the web service.
    /// </summary>
    internal sealed class OfflineAuthenticationService : IAuthenticationService, IDisposable
    {
        private readonly IAuthenticationService _webAuthentication;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        internal OfflineAuthenticationService(IAuthenticationService webAuthentication)
        {
            _webAuthentication = webAuthentication;

            // Passes the private handler below, not the public InterceptRefresh, since only it
            // matches the callback's parameter type. The returned registration is kept so that
            // disposal removes it.
            _disposables.Add(_webAuthentication.InterceptRefresh(InterceptRefresh));

            webAuthentication.AccessTokenChanged += OnWebAuthenticationAccessTokenChanged;
            webAuthentication.AccessTokenExpired += OnWebAuthenticationAccessTokenExpired;

            // Unsubscribing through the same composite means one Dispose call detaches everything
            // the constructor attached.
            _disposables.Add(Disposable.Create(() =>
            {
                webAuthentication.AccessTokenChanged -= OnWebAuthenticationAccessTokenChanged;
                webAuthentication.AccessTokenExpired -= OnWebAuthenticationAccessTokenExpired;
            }));
        }

        /// <summary>
        /// A plain flag with no change notification. Each member reads it at the moment it is
        /// called or an event arrives.
        /// </summary>
        public bool Offline { get; set; }

        /// <summary>
        /// When offline access is active, silent sign-in must be allowed even if the wrapped web
        /// authenticator still reports no saved credentials.
        /// </summary>
        public bool CanTryAutoLogin => Offline || _webAuthentication.CanTryAutoLogin;

        public event EventHandler<AccessTokenChangeEventArgs>? AccessTokenChanged;

        public event EventHandler? AccessTokenExpired;

        public AuthenticationError Error => Offline ? AuthenticationError.None : _webAuthentication.Error;

        public DateTimeOffset AccessTokenExpiration => _webAuthentication.AccessTokenExpiration;

        public string? AccessToken => _webAuthentication.AccessToken;

        public bool IsRefreshingAccessTokenAfterWakeUpFromSleep => !Offline && _webAuthentication.IsRefreshingAccessTokenAfterWakeUpFromSleep;

        public Task<bool> Login(bool rememberMe, CancellationToken cancellationToken = default) => _webAuthentication.Login(rememberMe, cancellationToken);

        public Task<bool> Logout(bool forceLogout)
        {
            // When offline, this throws synchronously instead of returning a faulted task. A
            // caller that awaits it inside an async method still receives it as an awaited
            // exception.
            if (!Offline) return _webAuthentication.Logout(forceLogout);
            throw new InvalidOperationException("Log out offline is not supported.");
        }

        public Task<bool> Refresh() => Offline ? Task.FromResult(true) : _webAuthentication.Refresh();

        public IDisposable InterceptRefresh(Func<RefreshAccessTokenEventArgs, Task> callback) => _webAuthentication.InterceptRefresh(callback);

        public void ClearRefreshToken() => _webAuthentication.ClearRefreshToken();

        private void OnWebAuthenticationAccessTokenChanged(object? sender, AccessTokenChangeEventArgs e)
        {
            if (!Offline)
            {
                AccessTokenChanged?.Invoke(this, e);
            }
        }

        private void OnWebAuthenticationAccessTokenExpired(object? sender, EventArgs e)
        {
            if (!Offline)
            {
                AccessTokenExpired?.Invoke(this, e);
            }
        }

        private Task InterceptRefresh(RefreshAccessTokenEventArgs args)
        {
#pragma warning disable CS0618
            if (Offline)
            {
                args.Success = false;
                args.Handled = true;
                args.Retry = false;
            }
#pragma warning restore CS0618

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _disposables.Dispose();
            GC.SuppressFinalize(this);
        }

        ~OfflineAuthenticationService()
        {
            Dispose();
        }
    }
}
