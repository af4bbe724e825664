/*
 * Turns an IWebClient string transport into typed REST calls. Most methods serialize the argument
 * with ISerializer and send it with a verb, and optionally a context dictionary, through
 * UploadStringAsync, DownloadStringAsync or InvokeAsync. The reply text is then deserialized into
 * the requested type. Overloads that take a string send it unchanged, and those returning
 * Task<string> hand back the raw reply. The wrapped client is used by every call and is disposed
 * with this object.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;

namespace Pelberia.Client.Web.Transport
{
    public class WebApiClient : IWebApiClient
    {
        private readonly IWebClient client;
        private readonly ISerializer serializer;

        public WebApiClient(IWebClient client, ISerializer serializer)
        {
            this.client = client;
            this.serializer = serializer;
        }
        
        /// <summary>
        /// GET sends no body. The whole reply is read as a string before it is deserialized.
        /// </summary>
        public async Task<T> Get<T>(Uri uri, CancellationToken cancellationToken)
        {
            var response = await client.DownloadStringAsync(uri, cancellationToken).ConfigureAwait(false);
            return serializer.Deserialize<T>(response);
        }

        /// <summary>
        /// The string is sent unchanged, with no serialization, and the reply is returned raw.
        /// </summary>
        public Task<string> Put(Uri uri, string data, CancellationToken cancellationToken)
        {
            return client.UploadStringAsync(uri, HttpMethods.Put, data, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// This method is virtual, so a subclass can change how typed PUTs are sent.
        /// </summary>
        public virtual async Task<T2> Put<T1, T2>(Uri uri, T1 data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            var response = await client.UploadStringAsync(uri, HttpMethods.Put, serializedData, cancellationToken: cancellationToken).ConfigureAwait(false);
            return serializer.Deserialize<T2>(response);
        }

        /// <summary>
        /// The context dictionary is passed to UploadStringAsync along with the body.
        /// </summary>
        public virtual async Task<T2> Put<T1, T2>(Uri uri, T1 data, IDictionary<string, string> context, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            var response = await client.UploadStringAsync(uri, HttpMethods.Put, serializedData, context, cancellationToken).ConfigureAwait(false);
            return serializer.Deserialize<T2>(response);
        }

        /// <summary>
        /// The reply text is discarded. The returned task only reports when the upload ends.
        /// </summary>
        public Task Put<T>(Uri uri, T data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            return client.UploadStringAsync(uri, HttpMethods.Put, serializedData, cancellationToken: cancellationToken);
        }
        
        /// <summary>
        /// The body is text that has already been serialized, so only the reply goes through the
        /// serializer.
        /// </summary>
        public async Task<T> Post<T>(Uri uri, string data, CancellationToken cancellationToken)
        {
            var response = await client.UploadStringAsync(uri, HttpMethods.Post, data, cancellationToken: cancellationToken).ConfigureAwait(false);
            return serializer.Deserialize<T>(response);
        }

        public async Task<string> Post(Uri uri, string data, CancellationToken cancellationToken)
        {
            return await client.UploadStringAsync(uri, HttpMethods.Post, data, cancellationToken: cancellationToken).ConfigureAwait(false);        
        }

        /// <summary>
        /// The same type T describes both the body and the reply, so the server's answer must
        /// deserialize into the type that was sent.
        /// </summary>
        public async Task<T> Post<T>(Uri uri, T data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            var response = await client.UploadStringAsync(uri, HttpMethods.Post, serializedData, cancellationToken: cancellationToken).ConfigureAwait(false);
            return serializer.Deserialize<T>(response);
        }
        
        public Task<string> Post(Uri uri, object data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            return client.UploadStringAsync(uri, HttpMethods.Post, serializedData, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// serializedData is a string and TResult is an unconstrained type argument, so only the
        /// string-body overload of Post&lt;T&gt; matches. This avoids serializing the data twice.
        /// </summary>
        public Task<TResult> Post<TInput, TResult>(Uri uri, TInput data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            return Post<TResult>(uri, serializedData, cancellationToken);
        }

        public async Task<TResult> Post<TInput, TResult>(Uri uri, TInput data, IDictionary<string, string> context, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            var response = await client.UploadStringAsync(uri, HttpMethods.Post, serializedData, context, cancellationToken).ConfigureAwait(false);            
            return serializer.Deserialize<TResult>(response);
        }

        /// <summary>
        /// Like the string Post: the body is sent unchanged and the reply is deserialized.
        /// </summary>
        public async Task<T> Patch<T>(Uri uri, string data, CancellationToken cancellationToken)
        {
            var response = await client.UploadStringAsync(uri, HttpMethods.Patch, data, cancellationToken: cancellationToken).ConfigureAwait(false);
            return serializer.Deserialize<T>(response);
        }

        public async Task<T> Patch<T>(Uri uri, T data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            var response = await client.UploadStringAsync(uri, HttpMethods.Patch, serializedData, cancellationToken: cancellationToken).ConfigureAwait(false);
            return serializer.Deserialize<T>(response);
        }

        public Task<string> Patch(Uri uri, object data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            return client.UploadStringAsync(uri, HttpMethods.Patch, serializedData, cancellationToken: cancellationToken);
        }
        
        /// <summary>
        /// As with Post, the string argument binds to Patch&lt;T&gt;(Uri, string, ...), which sends
        /// the already serialized body.
        /// </summary>
        public Task<T2> Patch<T1, T2>(Uri uri, T1 data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            return Patch<T2>(uri, serializedData, cancellationToken);
        }

        /// <summary>
        /// DELETE goes through the upload path with an empty body, and the raw reply is returned.
        /// </summary>
        public Task<string> Delete(Uri uri, CancellationToken cancellationToken)
        {
            return client.UploadStringAsync(uri, HttpMethods.Delete, string.Empty, cancellationToken: cancellationToken);
        }

        public Task<string> Delete(Uri uri, object data, CancellationToken cancellationToken)
        {
            var serializedData = serializer.Serialize(data);
            return client.UploadStringAsync(uri, HttpMethods.Delete, serializedData, cancellationToken: cancellationToken);
        }

        public Task<string> Delete(Uri uri, IDictionary<string, string> context, CancellationToken cancellationToken)
        {
            return client.UploadStringAsync(uri, HttpMethods.Delete, string.Empty, context, cancellationToken);
        }

        /// <summary>
        /// Builds a multipart form. Items that are already HttpContent are added as they are, and
        /// every other item becomes a UTF-8 "application/json" part. For example, [fileContent,
        /// metadata] becomes two parts in that order.
        /// </summary>
        public async Task<T> Invoke<T>(Uri uri, HttpMethods method, object[] data, CancellationToken cancellationToken)
        {
            var content = new MultipartFormDataContent();
            
            foreach (var item in data)
            {
                if (item is HttpContent httpContent)
                {
                    content.Add(httpContent);
                }
                else
                {
                    var serializedData = serializer.Serialize<object>(item);
                    content.Add(new StringContent(serializedData, Encoding.UTF8, "application/json"));

                }
            }

            var response = await client.InvokeAsync(uri, method, content, cancellationToken);
            return serializer.Deserialize<T>(response);
        }

        /// <summary>
        /// The content is passed through unchanged, and only the reply is deserialized.
        /// </summary>
        public async Task<T> Invoke<T>(Uri uri, HttpMethods method, HttpContent content, CancellationToken cancellationToken)
        {
            var response = await client.InvokeAsync(uri, method, content, cancellationToken);
            return serializer.Deserialize<T>(response);
        }

        /// <summary>
        /// The binary payload is returned without going through the serializer.
        /// </summary>
        public async Task<BinaryContent> GetContent(Uri uri, CancellationToken cancellationToken)
        {
            return await client.DownloadContentAsync(uri, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// This is forwarded to the wrapped client and affects every request still pending on it.
        /// </summary>
        public void CancelPendingRequests()
        {
            client.CancelPendingRequests();
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
