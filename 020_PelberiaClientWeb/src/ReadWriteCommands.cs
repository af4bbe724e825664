/*
 * Extends the read-only client with create, update and delete against the subclass's UrlPath. Each
 * has a single-item form on the base path and a list form on its bulk segment. Creates POST the
 * entities as bodies and updates PUT them. Creates return the new id, or a list of ids for the
 * bulk form. FillPairs is a helper that subclasses use to turn an array into indexed query pairs.
 */
using Pelberia.Api.Commands;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{

    public abstract class ReadWriteCommands<T> : ReadOnlyCommands<T>, IReadWriteCommands<T> where T : class, IApiEntity
    {
        private readonly IWebApiClient webApiClient;

        private readonly IUriBuilder uriBuilder;

        protected ReadWriteCommands(IWebApiClient webApiClient, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
        }

        public async Task<Response> Update(T item, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Put<T, Response>(uriBuilder.Create(UrlPath), item, cancellationToken);
        }

        /// <summary>
        /// The items go to UrlPath/bulk in one PUT, while the single-item form uses the bare path,
        /// so the two are told apart by path and not by body shape.
        /// </summary>
        public async Task<Response> Update(IEnumerable<T> items, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Put<IEnumerable<T>, Response>(uriBuilder.Create(UrlPath, "bulk"), items, cancellationToken);
        }

        public async Task<Response<string>> Create(T item, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Post<T, Response<string>>(uriBuilder.Create(UrlPath), item, cancellationToken);
        }

        public async Task<Response<IEnumerable<string>>> Create(IEnumerable<T> items, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Post<IEnumerable<T>, Response<IEnumerable<string>>>(uriBuilder.Create(UrlPath, "bulk"), items, cancellationToken);
        }

        public async Task Delete(string id, CancellationToken cancellationToken = default)
        {
            await webApiClient.Delete(uriBuilder.Create(UrlPath, id), cancellationToken);
        }

        public async Task Delete(IEnumerable<string> ids, CancellationToken cancellationToken = default)
        {
            await webApiClient.Delete(uriBuilder.Create(UrlPath, "bulk"), ids, cancellationToken);
        }

        /// <summary>
        /// Keys take the form prefix[index]: for prefix ids and items {"a","b"} it adds ids[0]=a
        /// and ids[1]=b. A null array adds nothing, and pairs already in the list are kept.
        /// </summary>
        protected void FillPairs(List<KeyValuePair<string, string>> pairs, string prefix, string[] items)
        {
            if (items == null)
            {
                return;
            }

            for (var i = 0; i < items.Length; i++)
            {
                pairs.Add(new KeyValuePair<string, string>($"{prefix}[{i}]", items[i]));
            }
        }
    }
}
