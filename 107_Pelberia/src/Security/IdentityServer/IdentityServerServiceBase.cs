/*
 * Manages an OpenID Connect session around a refresh token. Login first tries a silent refresh
 * with the stored token and falls back to the subclass's interactive DoLogin. After a successful
 * login it starts a periodic refresh timer and subscribes to suspend and resume. Refresh runs the
 * registered interceptors, then calls the OidcClient, checks that the new access token carries
 * every configured scope, and stores the new tokens and expiry. On suspend the timer stops; on
 * resume a loop retries the refresh until it succeeds, is cancelled or the expiry is reset, and
 * then restarts the timer. Logout, expiry and Dispose drop the subscriptions and the timer.
 */
# nullable disable // Not hooked up everywhere and causes too much noise to convert ...

using IdentityModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using Serilog;
using Pelberia.Common;
using Pelberia.Common.Security;
using Pelberia.Logger;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web;


namespace Pelberia.Security.IdentityServer;

[LogAbbr("IdentityServerService")]
public abstract partial class IdentityServerServiceBase
    : IAuthenticationService
    , IDisposable
{
    /// <summary>
    /// Created lazily and rebuilt by ResetOidClientIfNeeded once it is more than a minute old; read
    /// it through the OidcClient property.
    /// </summary>
    private IdentityModel.OidcClient.OidcClient _oidcClient;

    protected readonly IIdentityServerConfiguration _configuration;
    /// <summary>
    /// Login copies the persisted token from here, and Refresh writes a rotated token back only
    /// when this provider already holds a non-blank one.
    /// </summary>
    protected readonly ITokenProvider _tokenProvider;
    private readonly ISystemService _systemService;

    /// <summary>
    /// OAuth token-endpoint error code; when a refresh returns it, Refresh reports no retry.
    /// </summary>
    const string InvalidGrantError = "invalid_grant";

    /// <summary>
    /// In-memory copy used for every refresh; it can differ from the provider's value, for example
    /// after ClearRefreshToken.
    /// </summary>
    protected string _refreshToken;
    protected string _identityToken;
    protected string _accessToken;

    protected static readonly TimeSpan ReadStringTimeout = TimeSpan.FromSeconds(20);
    // Keep this interval as short as possible! Http Response-Time Timeout for the initial Request is not a failure -> so Request MUST respond within this given time (in other words it should not wait for a first response) => set this interval as short as possible
    protected static readonly TimeSpan ReadStringRetryInterval = TimeSpan.FromMilliseconds(100);

    /// <summary>
    /// Period of the refresh timer (3000 ms once converted in FireRefreshTokenTimer), and the
    /// default delay between refresh attempts after a wake-up.
    /// </summary>
    protected static readonly TimeSpan RefreshTokenTimerInterval = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Subclasses can override the delay between failed refresh attempts in OnWakeUpFromSleep.
    /// </summary>
    protected virtual TimeSpan WakeUpRefreshRetryInterval => RefreshTokenTimerInterval;

    /// <summary>
    /// Owns the suspend and resume subscriptions of the current login; it is replaced on each Login
    /// and disposed on Logout, on expiry and on Dispose.
    /// </summary>
    private System.Reactive.Disposables.CompositeDisposable _loggedInDisposables;
    /// <summary>
    /// Creates the client on first access; Refresh also calls ResetOidClientIfNeeded first, so the
    /// instance returned may be a fresh one.
    /// </summary>
    protected IdentityModel.OidcClient.OidcClient OidcClient 
    {
        get
        {
            if (_oidcClient == null)
                ResetOidClientIfNeeded();
            return _oidcClient;
        }
    }

    public event EventHandler<AccessTokenChangeEventArgs> AccessTokenChanged;
    public event EventHandler AccessTokenExpired;

    /// <summary>
    /// Always reports online; setting the value throws.
    /// </summary>
    bool IAuthenticationService.Offline { get => false; set => throw new NotSupportedException(); }
    /// <summary>
    /// True when the provider holds a non-empty refresh token, which is what Login needs to try a
    /// silent refresh.
    /// </summary>
    public bool CanTryAutoLogin => !string.IsNullOrEmpty(_tokenProvider.RefreshToken);
    public AuthenticationError Error { get; protected set; }
    /// <summary>
    /// True only while OnWakeUpFromSleep is retrying the refresh.
    /// </summary>
    public bool IsRefreshingAccessTokenAfterWakeUpFromSleep { get; private set; }

    /// <summary>
    /// Called in registration order before each refresh; see InterceptRefresh.
    /// </summary>
    private readonly List<Func<RefreshAccessTokenEventArgs, Task>> _refreshInterceptors = new List<Func<RefreshAccessTokenEventArgs, Task>>();

    /// <summary>
    /// Default means there is no live expiry; OnAccessTokenExpired resets it to default, which also
    /// ends the wake-up retry loop.
    /// </summary>
    protected DateTimeOffset _accessTokenExpiration = default;

    /// <summary>
    /// All three dependencies are required; a null argument throws.
    /// </summary>
    protected IdentityServerServiceBase(IIdentityServerConfiguration configuration, ITokenProvider tokenProvider, ISystemService systemService)
    {
        CommonContract.RequiresArgumentNotNull(configuration != null, nameof(configuration));
        CommonContract.RequiresArgumentNotNull(tokenProvider != null, nameof(tokenProvider));

        _configuration = configuration;
        _tokenProvider = tokenProvider;
        _systemService = systemService ?? throw new ArgumentNullException(nameof(systemService));
    }

    /// <summary>
    /// The finalizer runs the same cleanup as Dispose, stopping the timer and the subscriptions.
    /// </summary>
    ~IdentityServerServiceBase()
    {
        Dispose(false);
    }


    public DateTimeOffset AccessTokenExpiration => _accessTokenExpiration;
    public string AccessToken => _accessToken;

    public async Task<bool> Login(bool rememberMe, CancellationToken cancellationToken = default)
    {
        // If the stored token is blank, Refresh returns (false, false) at once and the interactive
        // login below runs.
        _refreshToken = _tokenProvider.RefreshToken;

        var refreshResult = await this.Refresh(RefreshAccessTokenReason.AutoLogin);
        bool loggedIn;

        if (refreshResult.success)
        {
            loggedIn = true;
        }
        else
        {
            // Drops any stale access token before the interactive login.
            _accessToken = null;
            loggedIn = await DoLogin(rememberMe, cancellationToken);
        }

        if (!loggedIn)
            return false;

        // The timer starts only if it is not already running, so a repeated Login does not create
        // a second timer.
        FireRefreshTokenTimer();

        // Disposes the previous login's subscriptions so that a repeated Login does not handle
        // suspend and resume twice.
        _loggedInDisposables?.Dispose();

        // The subscriptions below belong to this composite: a suspend stops the timer; each resume
        // maps to true and each suspend to false, so that true runs OnWakeUpFromSleep with the
        // cancellation token CancelPrevOnNext hands in, while false runs nothing.
        var disposables = _loggedInDisposables = new System.Reactive.Disposables.CompositeDisposable();

        // Suspended
        _systemService.Suspended
            .Do(_ => this.LogInformation("Authentication", _identityServerRefreshTokenTimer == null ? "Machine suspended." : "Machine suspended; stopping refresh timer."))
            .ReportErrorAndRetry()
            .Subscribe(_ => StopRefreshTokenTimer())
            .DisposeWith(disposables);

        // Wake up from sleep
        _systemService.Resumed
            .Do(_ => this.LogInformation("Authentication", "Machine waked up from sleep."))
            .Select(_ => true)
            .Merge(_systemService.Suspended.Select(_ => false))
            .CancelPrevOnNext((wakeUp, cancellation) => wakeUp ? OnWakeUpFromSleep(cancellation) : Task.CompletedTask)
            .ReportErrorAndRetry()
            .Subscribe()
            .DisposeWith(disposables);

        return true;
    }

    /// <summary>
    /// Clears the local state before the remote logout, so the tokens are gone even if the remote
    /// call fails; it returns true whenever it completes.
    /// </summary>
    public async Task<bool> Logout(bool forceLogout)
    {
        _loggedInDisposables?.Dispose();
        _loggedInDisposables = null;
        LogoutLocally();
        await LogoutRemotely(forceLogout);
        return true;
    }

    /// <summary>
    /// Clears only the persisted token; the in-memory _refreshToken still lets the current session
    /// refresh, and Refresh then no longer writes a rotated token back.
    /// </summary>
    public void ClearRefreshToken()
    {
        _tokenProvider.RefreshToken = null;
    }

    /// <summary>
    /// Removes the in-memory tokens and the persisted token, and stops the timer, but leaves the
    /// subscriptions to the caller.
    /// </summary>
    private void LogoutLocally()
    {
        _accessToken = null;
        _refreshToken = null;
        _tokenProvider.RefreshToken = null;
        StopRefreshTokenTimer();
    }

    protected abstract Task LogoutRemotely(bool forceLogout);

    protected abstract Task<bool> DoLogin(bool rememberMe, CancellationToken cancellationToken);

    /// <summary>
    /// An explicit refresh reduces the result to its success flag.
    /// </summary>
    async Task<bool> IAuthenticationService.Refresh()
    {
        var result = await this.Refresh(RefreshAccessTokenReason.Explicit);

        return result.success;
    }

    /// <summary>
    /// Returns (success, retry): a blank token, an invalid_grant error or a scope mismatch give
    /// (false, false); any other error response or exception gives (false, true); success gives
    /// (true, true); an interceptor that handles the call supplies both values itself.
    /// </summary>
    private async Task<(bool success, bool retry)> Refresh(RefreshAccessTokenReason reason)
    {
        if (string.IsNullOrWhiteSpace(_refreshToken))
            return (false, false);

        // The interceptors run first and can short-circuit the call to the token endpoint.
        var interceptResult = await InterceptRefresh(reason);
        if (interceptResult.Handled)
        {
            return (interceptResult.Success, interceptResult.Retry);
        }

        var t = Stopwatch.StartNew();
        try
        {
            // Recreates the client if the current one is over a minute old, before the token
            // request.
            ResetOidClientIfNeeded();
            var refreshResult = await OidcClient.RefreshTokenAsync(_refreshToken);
            if (refreshResult.IsError)
            {
                // The comparison is case-insensitive, so "INVALID_GRANT" also stops the retries.
                if (InvalidGrantError.Equals(refreshResult.Error, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.LogWarning("Authentication", "Failed to refresh access token: " + InvalidGrantError + "; stop retrying to refresh.");
                    return (false, false);
                }

                return (false, true);
            }

            // The access token is parsed only to read its scope claims.
            JwtSecurityToken jwtToken = new JwtSecurityTokenHandler().ReadJwtToken(refreshResult.AccessToken);
            var jwtScopes = jwtToken.Claims.Where(c => c.Type == JwtClaimTypes.Scope)
                .Select(c => c.Value)
                .ToArray();
            // Each configured scope must appear in the token; for example, configured "openid api"
            // with a token that has only an openid scope claim fails on "api" and returns (false,
            // false).
            foreach (var scope in OidcClient.Options.Scope.Split(' '))
            {
                if (!jwtScopes.Contains(scope))
                {
                    this.LogWarning("Authentication", $"Failed to refresh access token, scopes doesn't match: expected '{OidcClient.Options.Scope}' found '{string.Join(" ", jwtScopes)}'; stop retrying to refresh.");
                    return (false, false);
                }
            }

            // The rotated refresh token replaces the old one for the next refresh.
            _refreshToken = refreshResult.RefreshToken;
            if (!string.IsNullOrWhiteSpace(_tokenProvider.RefreshToken))
            {
                _tokenProvider.RefreshToken = _refreshToken;
            }


            // Expiry is local now plus ExpiresIn seconds; for example, 3600 gives one hour from
            // now.
            _accessTokenExpiration = CalculateAccessTokenExpiration(refreshResult.ExpiresIn);
            _accessToken = refreshResult.AccessToken;
            _identityToken = refreshResult.IdentityToken;

            t.Stop();
            return (true, true);
        }
        catch (Exception ex)
        {
            // Network and parse failures count as retryable, unlike invalid_grant and a scope
            // mismatch.
            t.Stop();
            this.LogWarning("Authentication", "Failed to refresh access token: " + ex.Message);
            return (false, true);
        }
    }

    /// <summary>
    /// Awaits each interceptor in turn on one shared args object, so a later interceptor sees what
    /// the earlier ones set; the returned object's Handled flag decides whether Refresh continues.
    /// </summary>
    private async Task<RefreshAccessTokenEventArgs> InterceptRefresh(RefreshAccessTokenReason reason)
    {
        var result = new RefreshAccessTokenEventArgs(reason);
        foreach (var interceptor in _refreshInterceptors)
        {
            await interceptor(result);
        }

        return result;
    }

    /// <summary>
    /// Registers a callback for every later refresh; disposing the returned handle removes it.
    /// </summary>
    public IDisposable InterceptRefresh(Func<RefreshAccessTokenEventArgs, Task> callback)
    {
        CommonContract.RequiresArgumentNotNull(callback != null, nameof(callback));

        _refreshInterceptors.Add(callback);
        return System.Reactive.Disposables.Disposable.Create(() => _refreshInterceptors.Remove(callback));
    }

    /// <summary>
    /// LoadProfile is false, so no user-info request is made; the secret goes in the POST body, and
    /// the post-logout redirect reuses the redirect URI.
    /// </summary>
    protected virtual OidcClient CreateOidcClient()
    {
        var options = new OidcClientOptions
        {
            Authority = _configuration.AuthorityUrl,
            ClientId = _configuration.ClientId,
            RedirectUri = _configuration.RedirectUri,
            Scope = _configuration.Scopes,
            LoadProfile = false,
            ClientSecret = _configuration.ClientSecret,
            TokenClientCredentialStyle = ClientCredentialStyle.PostBody,
            PostLogoutRedirectUri = _configuration.RedirectUri
        };

        return new OidcClient(options);
    }

    private DateTime? lastReset = null;
    /// <summary>
    /// Recreates the client when there is none, when it has never been reset, or when the last
    /// reset was over a minute ago; for example, a reset at 10:00:00 keeps the client for a call at
    /// 10:00:30 and rebuilds it for one at 10:01:05.
    /// </summary>
    private void ResetOidClientIfNeeded()
    {
        // with long sleep percentages, we taint our OidcClient's IDP-Configuration due to expiration dates in the token issuer responses.
        // there is no easy "future-proof" via provocation on our side (like -ignoreExpiration).
        // Only option would be to recreate OidcClient with completely new configuration and with that new configuration with every request.
        // But, with that, a better solution would be to check `response.Headers.CacheControl/Expiration` and create a new OidcClient just at this point.
        // However, we don't have that accessible on all levels(OidcClient...).
        if (_oidcClient is null || lastReset is null || lastReset.Value + TimeSpan.FromMinutes(1) < DateTime.Now)
        {
            lastReset = DateTime.Now;
            _oidcClient = CreateOidcClient();
        }
    }


    /// <summary>
    /// Null means the timer is not running.
    /// </summary>
    Timer _identityServerRefreshTokenTimer = null;

    /// <summary>
    /// A due time of 0 fires the first callback immediately, then every 3000 ms.
    /// </summary>
    private void FireRefreshTokenTimer()
    {
        if (_identityServerRefreshTokenTimer == null)
        {
            _identityServerRefreshTokenTimer = new Timer(IdentityServerRefreshTokenCallback, null, 0,
                (Convert.ToInt32(RefreshTokenTimerInterval.TotalMilliseconds)));
        }
    }

    /// <summary>
    /// Disposing and nulling the field lets FireRefreshTokenTimer start a new timer later.
    /// </summary>
    void StopRefreshTokenTimer()
    {
        _identityServerRefreshTokenTimer?.Dispose();
        _identityServerRefreshTokenTimer = null;
    }

    /// <summary>
    /// Set while a timer-driven refresh is running so that overlapping ticks return at once; it is
    /// volatile because ticks run on thread-pool threads.
    /// </summary>
    protected volatile bool _activeCheck = false;

    /// <summary>
    /// The finally block clears the guard even if TryRefreshTokenIfNeeded throws, so later ticks
    /// can run again.
    /// </summary>
    protected virtual async void IdentityServerRefreshTokenCallback(object state)
    {
        if (_activeCheck) return;
        _activeCheck = true;

        try
        {
            await this.TryRefreshTokenIfNeeded();
        }
        finally
        {
            _activeCheck = false;
        }
    }

    /// <summary>
    /// Resetting the expiry to default ends any wake-up loop; the subscriptions and the timer are
    /// torn down before AccessTokenExpired is raised.
    /// </summary>
    private void OnAccessTokenExpired()
    {
        _loggedInDisposables?.Dispose();
        _loggedInDisposables = null;
        _accessTokenExpiration = default(DateTimeOffset);
        StopRefreshTokenTimer();
        AccessTokenExpired?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Performs the same cleanup for both values of disposing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        StopRefreshTokenTimer();

        _loggedInDisposables?.Dispose();
        _loggedInDisposables = null;
    }

    public void Dispose()
    {
        // Do not change this code. 
        // Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// Parses the start URL as a query string and returns its state value, or null when none is
    /// found.
    /// </summary>
    private static string GetStateFromRequest(AuthorizeState authorizeState)
    {
        var uriQuery = HttpUtility.ParseQueryString(authorizeState.StartUrl);

        return uriQuery["state"];
    }

    /// <summary>
    /// Cuts the query out of a raw HTTP request line: from the first "error" (case-insensitive) or
    /// else "code", up to one character before the first "HTTP". For example, "GET
    /// /cb?code=abc&amp;state=xyz HTTP/1.1" yields "code=abc&amp;state=xyz"; it returns null when
    /// either marker is missing, out of order, or the slice is empty.
    /// </summary>
    private static NameValueCollection GetResponseAsParams(string response)
    {
        var indexOf = response.IndexOf("error", StringComparison.InvariantCultureIgnoreCase);
        if (indexOf == -1)
        {
            indexOf = response.IndexOf("code", StringComparison.InvariantCultureIgnoreCase);
        }
        var httpIndex = response.IndexOf("HTTP", StringComparison.InvariantCulture);
        if (indexOf != -1 && httpIndex != -1 && indexOf < httpIndex)
        {
            response = response.Substring(indexOf, httpIndex - indexOf - 1);
            return string.IsNullOrEmpty(response) ? null : HttpUtility.ParseQueryString(response);
        }
        return null;
    }

    /// <summary>
    /// Local time plus the given seconds; for example, 300 gives five minutes from now.
    /// </summary>
    protected static DateTime CalculateAccessTokenExpiration(int refreshResultExpiresIn)
    {
        return DateTime.Now.AddSeconds(refreshResultExpiresIn);
    }

    /// <summary>
    /// Runs on each resume with a token that is cancelled by the next suspend or resume.
    /// </summary>
    private async Task OnWakeUpFromSleep(CancellationToken cancellation)
    {
        // Without a refresh token the timer, already stopped on suspend, is not restarted.
        if (string.IsNullOrWhiteSpace(_refreshToken))
        {
            this.LogInformation("Authentication", "No refresh token after wake up from sleep.");
            return;
        }

        IsRefreshingAccessTokenAfterWakeUpFromSleep = true;
        // Stops the timer so that its callback does not race this loop.
        StopRefreshTokenTimer();

        this.LogInformation("Authentication", "Try refresh access token after wake up from sleep ...");

        // Retries until a refresh succeeds, the token is cancelled, or the expiry is reset to
        // default; if the expiry is already default, the loop does not run at all.
        while (cancellation.IsCancellationRequested is false
                && _accessTokenExpiration != default
                && (await TryRefreshTokenIfNeeded(suppressExpired: true)) is false)
        {
            // A cancelled delay clears the flag and returns without restarting the timer.
            try { await Task.Delay(WakeUpRefreshRetryInterval, cancellation); } catch (Exception ex) when (ex.IsGracefulCancel(cancellation)) { IsRefreshingAccessTokenAfterWakeUpFromSleep = false; return; }
        }

        IsRefreshingAccessTokenAfterWakeUpFromSleep = false;

        // Cancellation (a newer suspend or resume) or an expiry leaves the timer off.
        if (cancellation.IsCancellationRequested || _accessTokenExpiration == default)
            return;

        this.LogInformation("Authentication", "Access token refreshed after wake up from sleep.");
        FireRefreshTokenTimer();
    }
}
