/*
 * Client for scraping requests under <scraped base>/requests. It fetches a page from get-next,
 * searches with a query object posted as the body, and reports a request's execution outcome. Each
 * of the three added methods passes CancellationToken.None.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Scraped.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Scraped
{
    /// <summary>
    /// Inherits read-write operations for ScrapingRequest; the extra methods below reuse the same
    /// client and builder.
    /// </summary>
    public class ScrapingRequestCommands : ReadWriteCommands<ScrapingRequest>, IScrapingRequestCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ScrapingRequestCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => settings.ScrapedBaseAddress + "/requests";

        public Task<PagedResponse<ScrapingRequest>> GetNext(int? skip = default, int? take = default)
        {
            // GET <UrlPath>/get-next, with skip and take appended by AppendPagingParameters.
            var url = uriBuilder.Create(UrlPath, "get-next");

            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return webApiClient.Get<PagedResponse<ScrapingRequest>>(url, CancellationToken.None);
        }

        public Task<PagedResponse<ScrapingRequest>> Search(SearchScrapingRequestsQuery query)
        {
            var url = uriBuilder.Create(UrlPath, "search");

            // Search is a POST, so the whole query object travels in the body.
            return webApiClient.Post<SearchScrapingRequestsQuery, PagedResponse<ScrapingRequest>>(url, query, CancellationToken.None);
        }

        public Task UpdateRequestStatus(string id, DateTime executionStart, DateTime executionEnd, uint executionDuration, string executionResultRaw, ScrapingRequestExecutionStatus executionStatus)
        {
            // The request id is a path segment, giving <UrlPath>/<id>/update/status.
            var url = uriBuilder.Create(UrlPath, id, "update", "status");

            // Each execution argument is copied into the matching container field, such as
            // executionDuration into Duration, and no response body is read.
            return webApiClient.Post(url, new UpdateScrapingRequestStatusContainer()
            {
                Start = executionStart,
                End = executionEnd,
                Duration = executionDuration,
                ResultRaw = executionResultRaw,
                Status = executionStatus
            }, CancellationToken.None);
        }

    }
}
