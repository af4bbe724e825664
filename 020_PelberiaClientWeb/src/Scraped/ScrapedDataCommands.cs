/*
 * Generic client for one kind of scraped data, chosen by a URL suffix given to the constructor and
 * placed under the scraped base address. Besides the inherited read-write batch operations, it
 * offers workflow actions such as ignore, several resync variants and bulk resync. These are PUTs
 * with an empty or small body and all parameters in the query. It also offers a search that builds
 * indexed query keys for arrays, plus resolve, ingest and unresolved-count calls. Every method
 * builds its URL from UrlPath through the shared uri builder and returns the web client's task
 * without awaiting it.
 */
using Newtonsoft.Json;
using Pelberia.Api.Commands.Scraped;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Scraped;
using LanvaLix.Scraped.Core;
using LanvaLix.Scraped.Resolvers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Scraped
{
    /// <summary>
    /// ScrapedType must be a reference type, and EntityType must derive from ApiEntity; EntityType
    /// is the type carried in resolution results.
    /// </summary>
    public class ScrapedDataCommands<ScrapedType, EntityType> : ReadWriteCommands<ScrapedDataBatch<ScrapedType, EntityType>>, IScrapedDataCommands<ScrapedType, EntityType> where ScrapedType : class
                                                                                                                where EntityType : ApiEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;
        /// <summary>
        /// Set once in the constructor and appended to the scraped base address, so
        /// softball/players gives &lt;base&gt;/softball/players.
        /// </summary>
        private readonly string scrapedDataUrlSuffix;

        public ScrapedDataCommands(string scrapedDataUrlSuffix, IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
            this.scrapedDataUrlSuffix = scrapedDataUrlSuffix;
        }

        protected override string UrlPath => settings.ScrapedBaseAddress + "/" + scrapedDataUrlSuffix;

        /// <summary>
        /// GET &lt;UrlPath&gt;/scrapers, returning the list directly rather than wrapped in a
        /// Response.
        /// </summary>
        public Task<List<Scraper>> GetScrapers(CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlScrapers = uriBuilder.Create(UrlPath, "scrapers");
            return webApiClient.Get<List<Scraper>>(urlScrapers, cancellationToken);
        }

        /// <summary>
        /// Ignore and the resync variants identify the item by the scrapingId query key, taken from
        /// dataId, and send an empty string body.
        /// </summary>
        public Task<LanvaLix.Response> Ignore(string dataId, string message = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "ignore");
            var queryParams = new Dictionary<string, string>() { { "scrapingId", dataId } };
            // The message key is added only when a message is given; an empty string still counts
            // as given.
            if (message != null)
                queryParams["message"] = message;
            var urlWithQuery = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());

            return webApiClient.Put<string, LanvaLix.Response>(urlWithQuery, "", cancellationToken);
        }

        /// <summary>
        /// Resync against an existing resolution. The iid is sent as text and the flag in
        /// lowercase, so true becomes "true" rather than "True".
        /// </summary>
        public Task<LanvaLix.Response> Resync(string dataId, uint resolutionDataIid, bool createAutoRule = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "resyncBasedOn");
            var queryParams = new Dictionary<string, string>() {
                { "scrapingId", dataId },
                { "resolutionDataIid", resolutionDataIid.ToString() },
                { "createAutoRule", createAutoRule.ToString().ToLower() }
            };
            var urlWithQuery = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());

            return webApiClient.Put<string, LanvaLix.Response>(urlWithQuery, "", cancellationToken);
        }

        public Task<LanvaLix.Response> Resync(string dataId, ScrapedType data, bool createAutoRule = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "resyncChanged");
            var queryParams = new Dictionary<string, string>() {
                { "scrapingId", dataId },
                { "createAutoRule", createAutoRule.ToString().ToLower() }
            };
            var urlWithQuery = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());

            // Unlike the other resync variants, the edited data goes in the body, inside a
            // dictionary with the single key data.
            var payload = new Dictionary<string, ScrapedType>() { { "data", data } };

            return webApiClient.Put<Dictionary<string, ScrapedType>, LanvaLix.Response>(urlWithQuery, payload, cancellationToken);
        }

        /// <summary>
        /// Plain resync and ResyncAndCreateNew below differ only in their endpoint segment, resync
        /// versus resyncCreateNew.
        /// </summary>
        public Task<LanvaLix.Response> Resync(string dataId, string message = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "resync");
            var queryParams = new Dictionary<string, string>() { { "scrapingId", dataId } };
            if (message != null)
                queryParams["message"] = message;
            var urlWithQuery = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());

            return webApiClient.Put<string, LanvaLix.Response>(urlWithQuery, "", cancellationToken);
        }

        public Task<LanvaLix.Response> ResyncAndCreateNew(string dataId, string message = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "resyncCreateNew");
            var queryParams = new Dictionary<string, string>() { { "scrapingId", dataId } };
            if (message != null)
                queryParams["message"] = message;
            var urlWithQuery = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());

            return webApiClient.Put<string, LanvaLix.Response>(urlWithQuery, "", cancellationToken);
        }

        /// <summary>
        /// Only the filters that are supplied become query entries; skip and take are always handed
        /// to AppendPagingParameters last.
        /// </summary>
        public Task<PagedResponse<ScrapedDataBatch<ScrapedType, EntityType>>> SearchScrapedData(uint? sportIid = null, uint? leagueIid = null, string scraperId = null, string scraperUrl = null, LanvaLix.Scraped.Core.ScrapedItemStatus[] status = null,
                    SearchSpecification[] dss = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "search");

            var queryParams = new Dictionary<string, string>();

            if (sportIid.HasValue)
                queryParams["sportIid"] = sportIid.Value.ToString();

            if (leagueIid.HasValue)
                queryParams["leagueIid"] = leagueIid.Value.ToString();

            if (scraperId != null)
                queryParams["scraperId"] = scraperId;

            if (scraperUrl != null)
                queryParams["scraperUrl"] = scraperUrl;

            if (status != null && status.Length > 0)
            {
                int idx = 0;
                foreach (var state in status)
                {
                    // Status values are sent by enum name, not number, under indexed keys such as
                    // status[0] and status[1].
                    queryParams[string.Format("status[{0}]", idx++)] = state.ToString();
                }
            }

            if (dss != null && dss.Length > 0)
            {
                int idx = 0;
                foreach (var ds in dss)
                {
                    // Each specification becomes three keys sharing one index, so the second gives
                    // dss[1].Field, dss[1].Value and dss[1].Operator; idx advances only after all
                    // three are set.
                    queryParams[string.Format("dss[{0}].Field", idx)] = ds.Field;
                    queryParams[string.Format("dss[{0}].Value", idx)] = ds.Value.ToString();
                    queryParams[string.Format("dss[{0}].Operator", idx)] = ds.Operator.ToString();
                    idx++;
                }
            }

            Uri urlWithQuery;
            // With no filters the bare URL is used, so AppendQueryParameters is never called with
            // an empty array.
            if (queryParams.Count > 0)
            {
                urlWithQuery = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            }
            else //no query params
            {
                urlWithQuery = url;
            }

            var urlPage = uriBuilder.AppendPagingParameters(urlWithQuery, skip, take);

            return webApiClient.Get<PagedResponse<ScrapedDataBatch<ScrapedType, EntityType>>>(urlPage, cancellationToken);
        }

        /// <summary>
        /// sportIid, leagueIid and scraperId are always sent. scraperUrl is sent only when it has
        /// non-whitespace text, and the other options only when given.
        /// </summary>
        public Task<LanvaLix.Response> BulkResync(uint sportIid, uint leagueIid, string scraperId, string scraperUrl = null,
        Guid? batch = null, Guid? subBatch = null,
        string message = null,
        CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "bulkresync");

            var queryParams = new Dictionary<string, string>();

            queryParams["sportIid"] = sportIid.ToString();
            queryParams["leagueIid"] = leagueIid.ToString();
            queryParams["scraperId"] = scraperId;

            if(!string.IsNullOrWhiteSpace(scraperUrl))
                queryParams["scraperUrl"] = scraperUrl;

            // ToString on a Guid? that has a value gives the Guid's standard hyphenated text.
            if (batch.HasValue)
                queryParams["batch"] = batch.ToString();

            if (subBatch.HasValue)
                queryParams["subBatch"] = subBatch.ToString();

            if (message != null)
                queryParams["message"] = message;

            var urlWithQuery = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());

            return webApiClient.Put<string, LanvaLix.Response>(urlWithQuery, "", cancellationToken);
        }

        public Task<LanvaLix.Response<ResolutionContainer<EntityType>>> ResolveScrapedData(string id)
        {
            // The id is a path segment, giving <UrlPath>/<id>/resolve, and this Get overload is
            // called without a cancellation token.
            var url = uriBuilder.Create(UrlPath, id, "resolve");
            return webApiClient.Get<LanvaLix.Response<ResolutionContainer<EntityType>>>(url);
        }

        /// <summary>
        /// Posts the whole list of batches in one request; the response carries a sequence of
        /// strings.
        /// </summary>
        public Task<LanvaLix.Response<IEnumerable<string>>> IngestScrapedData(List<ScrapedDataBatch<ScrapedType, EntityType>> data)
        {
            var url = uriBuilder.Create(UrlPath, "ingest");
            return webApiClient.Post<List<ScrapedDataBatch<ScrapedType, EntityType>>, LanvaLix.Response<IEnumerable<string>>>(url, data);
        }

        /// <summary>
        /// Counting uses POST with the query object as the body rather than query-string
        /// parameters.
        /// </summary>
        public Task<LanvaLix.Response<List<UnresolvedScrappedItemsCount>>> GetUnresolvedScrappedItemsCount(GetUnresolvedScrappedItemsCountQuery query)
        {
            var url = uriBuilder.Create(UrlPath, "unresolvedcount");
            return webApiClient.Post<GetUnresolvedScrappedItemsCountQuery, LanvaLix.Response<List<UnresolvedScrappedItemsCount>>>(url, query);
        }
    }
}
