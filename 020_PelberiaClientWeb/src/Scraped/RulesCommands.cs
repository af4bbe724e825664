/*
 * Client for the conflict-resolution rulesets collection of the scraped API, inheriting generic
 * read and write from ReadWriteCommands rooted at UrlPath. Both search methods follow one pattern.
 * Each creates a URL under UrlPath, gathers query parameters in a dictionary and appends them in a
 * single call when there are any. It then appends paging and sends a GET typed to the paged
 * result.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Scraped.ConflictResolution;
using LanvaLix.Scraped.Core;
using System.Linq;

namespace Pelberia.Client.Web.Scraped
{
    using Sport = LanvaLix.Scraped.Core.Sport;
    public class RulesCommands : ReadWriteCommands<ResolutionRuleset>, IRulesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public RulesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => settings.ScrapedBaseAddress + "/rules";

        /// <summary>
        /// Optional filters are added only when non-null. Unlike the entity-endpoints search, an
        /// empty scraperUrl is still sent.
        /// </summary>
        public Task<PagedResponse<ResolutionRuleset>> Search(ConflictResolutionEntity? entity = null, Sport? sport = null, uint? leagueIid = null, 
            string scraperUrl = null, bool? enabled = null, SearchSpecification[] mrs = null, int? skip = null, int? take = null, 
            CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, "search");
            var queryParams = new Dictionary<string, string>();
            if (entity != null) 
                queryParams["entity"] = entity.ToString();
            if (sport != null)
                queryParams["sport"] = sport.ToString();
            if (leagueIid != null)
                queryParams["leagueIid"] = leagueIid.ToString();
            if (scraperUrl != null)
                queryParams["scraperUrl"] = scraperUrl;
            if (enabled != null)
                queryParams["enabled"] = enabled.Value.ToString().ToLower();

            // Each specification becomes three keys that share one index. The post-increment in
            // the Operator key moves i on only after all three are set. For two specifications the
            // keys are mrs[0].Field, mrs[0].Value, mrs[0].Operator, mrs[1].Field, mrs[1].Value and
            // mrs[1].Operator.
            if (mrs != null && mrs.Length > 0)
            {
                var i = 0;
                foreach (var mr in mrs)
                {
                    queryParams[$"mrs[{i}].Field"] = mr.Field;
                    queryParams[$"mrs[{i}].Value"] = mr.Value.ToString();
                    queryParams[$"mrs[{i++}].Operator"] = mr.Operator.ToString();
                }
            }

            if (queryParams.Count > 0)
            {
                url = uriBuilder.AppendQueryParameters(url, queryParams.ToArray()); // skip & take added with AppendPagingParameters
            }

            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return webApiClient.Get<PagedResponse<ResolutionRuleset>>(url, cancellationToken);
        }

        /// <summary>
        /// Entity and sport are both required and always set, so the count check always passes and
        /// the query always carries them, with paging appended after.
        /// </summary>
        public Task<PagedResponse<EntityEndpoint>> SearchEntityEndpoints(ConflictResolutionEntity entity, Sport sport, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, "entityendpoint/search");
            var queryParams = new Dictionary<string, string>();
            queryParams["entity"] = entity.ToString();
            queryParams["sport"] = sport.ToString();

            if (queryParams.Count > 0)
            {
                url = uriBuilder.AppendQueryParameters(url, queryParams.ToArray()); // skip & take added with AppendPagingParameters
            }

            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return webApiClient.Get<PagedResponse<EntityEndpoint>>(url, cancellationToken);
        }
    }
}
