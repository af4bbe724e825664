/*
 * Wraps the entity-endpoints collection of the scraped API. The generic read and write calls come
 * from ReadWriteCommands rooted at UrlPath, and Search builds a filtered, paged GET. Search first
 * creates the search URL, then collects only the filters that were supplied, appends them in one
 * call, and appends paging after them.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Scraped.Core;
using LanvaLix.Scraped.ConflictResolution;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace Pelberia.Client.Web.Scraped
{
    using Sport = LanvaLix.Scraped.Core.Sport;
    public class EntityEndpointsCommands : ReadWriteCommands<EntityEndpointApi>, IEntityEndpointsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EntityEndpointsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => settings.ScrapedBaseAddress + "/entity-endpoints";

        /// <summary>
        /// Each filter is optional: a null enum, or a null or empty name, leaves that key out, so a
        /// call with no arguments searches with paging only. Enum filters are sent by their
        /// ToString name.
        /// </summary>
        public Task<PagedResponse<EntityEndpointApi>> Search(ConflictResolutionEntity? entity = null,
            Sport? sport = null, string name = null, 
            int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath,"search");
            var queryParams = new Dictionary<string, string>();
            if (entity != null)
                queryParams["entity"] = entity.ToString();
            if (sport != null)
                queryParams["sport"] = sport.ToString();
            if (!string.IsNullOrEmpty(name))
                queryParams["name"] = name;
            
            if (queryParams.Count > 0)
            {
                url = uriBuilder.AppendQueryParameters(url, queryParams.ToArray()); // skip & take added with AppendPagingParameters
            }

            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return webApiClient.Get<PagedResponse<EntityEndpointApi>>(url, cancellationToken);
        }
    }
}
