/*
 * Collects options through chained calls and turns them into an HTTP message handler pipeline. It
 * starts from a base handler with proxy settings, then optionally wraps it with bearer-token
 * authorization, token refresh and request logging, in that order. Build wraps the finished
 * pipeline in an HttpClient. A token-refresh wrapper also raises an application logout event the
 * first time the refresher reports the user as unauthorized.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Serilog;
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Data;

internal class HttpClientBuilder : IHttpClientBuilder
{
    private readonly IDependencyInjectionContainer _container;
    private readonly IEventManager _eventManager;
    private readonly IAppConfigurationService _appConfigurationService;

    private bool _logRequests;
    private bool _refreshAccessToken;
    private bool _authenticate;
    private Predicate<Uri> _allowedUriFilter;
    private Func<HttpClientHandler> _handlerFactory;
    private Action<HttpMessageHandler> _handlerSetup;
    private string _httpProxy;


    public HttpClientBuilder(IDependencyInjectionContainer container, IEventManager eventManager, IAppConfigurationService appConfigurationService)
    {
        _container = container;
        _eventManager = eventManager;
        _appConfigurationService = appConfigurationService;
        // Read once at construction; an empty value means the system proxy is used instead.
        _httpProxy = _appConfigurationService.HttpProxy;

        if (!string.IsNullOrEmpty(_httpProxy))
        {
            Log.Information("Using a HTTP proxy: {Proxy}", _httpProxy);
        }
    }

    public IHttpClientBuilder LogRequests()
    {
        _logRequests = true;
        return this;
    }

    public IHttpClientBuilder RefreshAccessToken()
    {
        _refreshAccessToken = true;
        return this;
    }

    /// <summary>
    /// Without a filter, the bearer token is restricted to URIs on the configured video delivery
    /// host.
    /// </summary>
    public IHttpClientBuilder Authenticate(Predicate<Uri> filter = null)
    {
        _authenticate = true;
        _allowedUriFilter = filter ?? CreateDefaultAllowedUriFilter();
        return this;
    }

    public IHttpClientBuilder UseHandler(Func<HttpClientHandler> handler)
    {
        _handlerFactory = handler;
        return this;
    }

    public IHttpClientBuilder SetupHandler(Action<HttpMessageHandler> setup)
    {
        _handlerSetup = setup;
        return this;
    }

    public HttpClient Build()
    {
        return new HttpClient(BuildHandler());
    }

    /// <summary>
    /// Each wrapper is layered on the previous one, so logging is outermost and sees every request
    /// first, followed by token refresh, then authorization, then the base handler. The setup
    /// callback receives that outermost handler.
    /// </summary>
    public HttpMessageHandler BuildHandler()
    {
        var tokenRefresher = _container.GetService<IAccessTokenRefresher>();
        var userContext = _container.GetService<IUserContext>();

        // The proxy settings below are applied to a caller-supplied handler as well, replacing any
        // proxy it had set.
        var handler = _handlerFactory?.Invoke() ?? CreateDefaultHandler();

        if (!string.IsNullOrEmpty(_httpProxy))
        {
            handler.Proxy = new WebProxy(_httpProxy);
            handler.UseProxy = true;
        }
        else
        {
            var proxy = WebRequest.GetSystemWebProxy();
            handler.Proxy = proxy;
        }
        
        var client = handler as HttpMessageHandler;

        if (_authenticate)
        {
            // The token is read through the delegate on each request, so a refreshed token is
            // picked up without rebuilding the handler.
            client = new AuthorizationBearerTokenHandler(() => userContext.Current.Tokens?.AccessToken, client)
            {
                AllowedUriFilter = _allowedUriFilter
            };
        }

        if (_refreshAccessToken)
        {
            var tokenRefreshHandler = new HttpClientTokenRefreshingHandler(tokenRefresher, userContext, client);
            var subscriptions = new CompositeDisposable();
            
            // Take(1) limits the logout event to the first unauthorized report per built handler.
            Observable.FromEventPattern(h => tokenRefresher.UserUnauthorized += h, h => tokenRefresher.UserUnauthorized -= h)
                .Take(1)
                .Subscribe(_ =>
                {
                    _eventManager.Raise<ApplicationLogoutEvent, ApplicationLogoutEventArgs>(
                        new ApplicationLogoutEventArgs(true));
                }).DisposeWith(subscriptions);
            // Disposing the refresh handler disposes the composite, which unhooks both event
            // subscriptions, including the one on the refresher's event.
            Observable.FromEventPattern<EventArgs>(h => tokenRefreshHandler.Disposing += h, h => tokenRefreshHandler.Disposing -= h)
                .Take(1)
                .Subscribe(_ =>
                {
                    subscriptions.Dispose();
                }).DisposeWith(subscriptions);
            client = tokenRefreshHandler;
        }

        if (_logRequests)
        {
            client = new HttpClientLoggingHandler(client);
        }

        _handlerSetup?.Invoke(client);

        return client;
    }

    private Predicate<Uri> CreateDefaultAllowedUriFilter()
    {
        var videoDeliveryHost = new Uri(_appConfigurationService.VideoDeliveryHost);

        // Only the host name is compared, so any scheme or port on that host passes; a null URI is
        // rejected.
        return uri => uri != null && uri.Host == videoDeliveryHost.Host;
    }

    private static HttpClientHandler CreateDefaultHandler()
    {
        return new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        };
    }
}
