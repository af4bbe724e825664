using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common.Wrappers
{
    /// <summary>
    /// The HTTP client calls the data providers make, behind an interface so they can be replaced in tests.
    /// </summary>
    public interface IHttpClient : IDisposable
    {
        void SetAuthenticationHeader(AuthenticationHeaderValue value);

        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken);
    }
}
