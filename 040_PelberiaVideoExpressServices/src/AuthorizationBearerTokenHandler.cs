/*
 * Adds a bearer token to outgoing requests whose host starts with "asset" and ends with the
 * checked domain suffix, and leaves other requests untouched. The token is fetched from the
 * supplied delegate on every matching request, and the inner HttpClientHandler takes the given
 * connection limit and redirect setting.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public class AuthorizationBearerTokenHandler : DelegatingHandler
    {
        private Uri _deliveryUrl;
        private Func<string> _retrieveToken;

        public AuthorizationBearerTokenHandler(Func<string> retrieveToken, int maxConnectionsPerServer, bool allowAutoRedirect) : base(new HttpClientHandler { MaxConnectionsPerServer = maxConnectionsPerServer, AllowAutoRedirect = allowAutoRedirect }) {
            _retrieveToken = retrieveToken;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Both host checks are ordinal and so case-sensitive.
            if(request.RequestUri.Host.StartsWith("asset", StringComparison.Ordinal) && request.RequestUri.Host.EndsWith(".mediaportal.example", StringComparison.Ordinal)) { 
                request.Headers.Add("Authorization", $"Bearer {_retrieveToken.Invoke()}");
            }            
            return base.SendAsync(request, cancellationToken);
        }
    }
}
