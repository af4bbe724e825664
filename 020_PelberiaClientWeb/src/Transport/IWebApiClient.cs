/*
 * Contract of the typed client that the command classes call for each HTTP verb. Overloads take
 * either a string body or a typed body, and several read the reply as a type other than the
 * body's. Only Put and Post accept a context dictionary. The Delete variants return the raw reply
 * string, so callers deserialize it themselves, as DeleteByEvents does. Invoke takes an explicit
 * method with argument objects or ready-made HttpContent, GetContent returns a binary reply, and
 * CancelPendingRequests stops requests in flight.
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
    /// Typed requests to the web API: bodies are serialized on the way out and replies read back
    /// as the asked type. A context dictionary travels with the request as query values.
    /// </summary>
    public interface IWebApiClient : IDisposable
    {
        Task<T> Get<T>(Uri uri, CancellationToken cancellationToken = default);

        Task<string> Put(Uri uri, string data, CancellationToken cancellationToken = default);

        Task<T2> Put<T1, T2>(Uri uri, T1 data, CancellationToken cancellationToken = default);

        /// <summary>
        /// This context overload is the one EventTagsCommands uses to send its write options.
        /// </summary>
        Task<T2> Put<T1, T2>(Uri uri, T1 data, IDictionary<string, string> context, CancellationToken cancellationToken = default);

        Task Put<T>(Uri uri, T data, CancellationToken cancellationToken = default);

        Task<T> Post<T>(Uri uri, string data, CancellationToken cancellationToken = default);

        Task<string> Post(Uri uri, string data, CancellationToken cancellationToken = default);

        Task<T> Post<T>(Uri uri, T data, CancellationToken cancellationToken = default);

        Task<string> Post(Uri uri, object data, CancellationToken cancellationToken = default);

        Task<TResult> Post<TInput, TResult>(Uri uri, TInput data, CancellationToken cancellationToken = default);

        /// <summary>
        /// The POST counterpart of the context overload, used by the EventTagsCommands Create
        /// calls.
        /// </summary>
        Task<TResult> Post<TInput, TResult>(Uri uri, TInput data, IDictionary<string, string> context, CancellationToken cancellationToken = default);

        Task<T> Patch<T>(Uri uri, string data, CancellationToken cancellationToken = default);

        Task<T> Patch<T>(Uri uri, T data, CancellationToken cancellationToken = default);

        Task<string> Patch(Uri uri, object data, CancellationToken cancellationToken = default);

        Task<T2> Patch<T1, T2>(Uri uri, T1 data, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the reply body as a string rather than as a typed value.
        /// </summary>
        Task<string> Delete(Uri uri, CancellationToken cancellationToken = default);

        Task<string> Delete(Uri uri, object data, CancellationToken cancellationToken = default);

        Task<string> Delete(Uri uri, IDictionary<string, string> context, CancellationToken cancellationToken = default);

        /// <summary>
        /// Lets a caller choose the verb through HttpMethods instead of a per-verb method.
        /// </summary>
        Task<T> Invoke<T>(Uri uri, HttpMethods method, object[] data, CancellationToken cancellationToken = default);

        Task<T> Invoke<T>(Uri uri, HttpMethods method, HttpContent content, CancellationToken cancellationToken = default);

        Task<BinaryContent> GetContent(Uri uri, CancellationToken cancellationToken = default);

        void CancelPendingRequests();
    }
}
