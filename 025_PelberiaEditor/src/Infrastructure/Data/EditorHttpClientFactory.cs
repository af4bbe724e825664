/*
 * Produces HttpClient instances through the container's client builder. Get caches one
 * token-refreshing, logging client for reuse, and GetNew builds a fresh one on every call.
 * GetSimpleNew builds a client around a caller's handler, without token refresh or logging.
 */
using System;
using System.Net.Http;
using System.Reactive.Disposables;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.Infrastructure.Data
{
    internal class EditorHttpClientFactory : IClientHttpClientFactory
    {
        private readonly IDependencyInjectionContainer _container;
        private HttpClient _httpClient;

        public EditorHttpClientFactory(IDependencyInjectionContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// The cached client is created on first use and is never replaced afterwards.
        /// </summary>
        public HttpClient Get()
        {
            if (_httpClient != null)
            {
                return _httpClient;
            }

            _httpClient = GetNew();
            return _httpClient;
        }

        public HttpClient GetNew()
        {
            var builder = _container.GetService<IHttpClientBuilder>();

            return builder
                .RefreshAccessToken()
                .LogRequests()
                .Build();
        }

        public HttpClient GetSimpleNew(Func<HttpClientHandler> handler)
        {
            var builder = _container.GetService<IHttpClientBuilder>();

            return builder
                .UseHandler(handler)
                .Build();
        }
    }
}
