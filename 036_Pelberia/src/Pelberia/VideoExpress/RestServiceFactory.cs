/*
 * Builds Refit clients for REST interfaces that share a Polly retry-and-timeout pipeline,
 * camelCase System.Text.Json serialization and a bearer token taken from IAuthenticationService.
 * RegisterApiServiceClient defers Create to a singleton factory, and GetAccessToken also supplies
 * the token for the upload manager.
 */
using Pelberia.VideoExpress.Model.Interfaces;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Polly;
using Polly.Extensions.Http;
using Polly.Timeout;
using Refit;
using Pelberia.VideoExpress.Services;
using Splat;
using Pelberia.Logger;
using Serilog;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Http;
using Pelberia.Common.Security;
using Pelberia.VideoExpress;

namespace Pelberia.VideoExpress
{
    public static class RestServiceFactory
    {
        public static void RegisterApiServiceClient<T>(
            this IMutableDependencyResolver resolver,
            string url)
        {
            ServiceLocator.RegisterSingleton<T>(resolver, () => Create<T>(url));
        }

        public static T Create<T>(string url)
        {
            // The timeout is the inner policy of the wrap, so it limits each attempt; at worst 4
            // attempts of 30 s plus waits of 2 + 4 + 8 s take about 134 s.
            var timeOutPolicy = Policy.TimeoutAsync<HttpResponseMessage>(30);

            var retryPolicy = HttpPolicyExtensions
                .HandleTransientHttpError()                          // HttpRequestException, 5XX and 408
                .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(
                    Math.Pow(2, retryAttempt))                      // exponential back-off: 2, 4, 8 etc
                );

            // Policy
            var policy = Policy.WrapAsync(retryPolicy, timeOutPolicy);
            
            // Each Create call builds its own handler, and the factory below returns that same
            // instance to Refit.
            var handler = new PolicyHttpMessageHandler(policy)
            {
                InnerHandler = new HttpClientHandler()
            };
            
            // Enums are sent as camelCase strings, and collection parameters become repeated query
            // keys (Multi).
            var settings = new RefitSettings
            {
                AuthorizationHeaderValueGetter = (req, ct) => new ValueTask<string>(GetAccessToken()),
                CollectionFormat = CollectionFormat.Multi,
                ContentSerializer = new SystemTextJsonContentSerializer(new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                    Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }
                }),
                HttpMessageHandlerFactory = () => handler
            };

            return RestService.For<T>(url, settings);
        }

        public static Task<string> GetAccessToken()
        {
            var authService = Locator.Current.GetService<IAuthenticationService>();

            // Throws rather than returning an empty token; nothing here refreshes an expired
            // token, so each call needing one fails until the authentication service holds a new
            // one.
            if (string.IsNullOrEmpty(authService.AccessToken) || authService.AccessTokenExpiration <= DateTimeOffset.Now)
                throw new InvalidOperationException("Access token is not set or is expired");

            return Task.FromResult(authService.AccessToken);
        }
    }
}
