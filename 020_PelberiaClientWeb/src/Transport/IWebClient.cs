/*
 * Lowest transport contract: each call takes an explicit URI and returns the reply as a string or
 * as binary content. Only UploadStringAsync accepts the context dictionary, which WebClient
 * appends to the query.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;

namespace Pelberia.Client.Web.Transport
{
    /// <summary>
    /// The HTTP transport under WebApiClient: sends strings and content, returns the reply body.
    /// </summary>
    public interface IWebClient : IDisposable
    {
        Task<string> DownloadStringAsync(Uri uri, CancellationToken cancellationToken);

        /// <summary>
        /// A null context, the default, adds no query values.
        /// </summary>
        Task<string> UploadStringAsync(Uri uri, HttpMethods method, string data, IDictionary<string, string> context = null, CancellationToken cancellationToken = default);

        Task<string> InvokeAsync(Uri uri, HttpMethods method, HttpContent content, CancellationToken cancellationToken);

        Task<BinaryContent> DownloadContentAsync(Uri uri, CancellationToken cancellationToken);

        void CancelPendingRequests();
    }
}
