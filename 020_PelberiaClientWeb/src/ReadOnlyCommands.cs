/*
 * Base for entity clients that read by id, by id list or as a paged collection. Subclasses supply
 * UrlPath, and each read builds its URI from it with the shared builder, then sends it through the
 * shared web client. The protected accessors let subclasses issue their own requests with the same
 * client and builder.
 */
using Pelberia.Api.Commands;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{
    public abstract class ReadOnlyCommands<T> : IReadOnlyCommands<T> where T : class, IApiEntity
    {
        private readonly IWebApiClient webApiClient;

        private readonly IUriBuilder uriBuilder;

        protected abstract string UrlPath { get; }

        protected ReadOnlyCommands(IWebApiClient webApiClient, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
        }

        protected IUriBuilder UriBuilder => uriBuilder;

        protected IWebApiClient WebApiClient => webApiClient;

        public Task<Response<T>> Get(string id, CancellationToken cancellationToken = default)
        {
            return WebApiClient.Get<Response<T>>(UriBuilder.Create(UrlPath, id), cancellationToken);
        }

        /// <summary>
        /// The id list is posted to UrlPath/bulk/get with skip and take appended, so paging applies
        /// to the results for those ids rather than to the whole collection.
        /// </summary>
        public Task<PagedResponse<T>> Get(System.Collections.Generic.IEnumerable<string> ids, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var uri = UriBuilder.Create(UrlPath, "bulk", "get");

            uri = UriBuilder.AppendPagingParameters(uri, skip, take);

            return WebApiClient.Post<System.Collections.Generic.IEnumerable<string>, PagedResponse<T>>(uri, ids, cancellationToken);
        }

        public Task<PagedResponse<T>> Get(int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var uri = UriBuilder.Create(UrlPath);

            var uriWithSkipTake = UriBuilder.AppendPagingParameters(uri, skip, take);

            return WebApiClient.Get<PagedResponse<T>>(uriWithSkipTake, cancellationToken);
        }
    }
}
