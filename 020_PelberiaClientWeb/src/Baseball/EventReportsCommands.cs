/*
 * Requests one page of event report results from the baseball web API, filtered by expressions and
 * event types. The method combines both inputs into a single descriptor because the post carries
 * one body.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Client.Web.Baseball
{
    public class EventReportsCommands : IEventReportsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Unlike the other paged commands, skip and take have no default here, so every caller
        /// must pass them explicitly, even if only as null.
        /// </summary>
        public async Task<PagedResponse<EventReportResult>> GenerateReport(List<string> expressions, Source source, EventType[] eventTypes, int? skip, int? take, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventreport", "render", source.ToString() }, skip, take);
            // The expressions and event types are wrapped together so that both reach the server
            // in the single request body. The source and paging stay in the URI.
            var descriptor = new EventReportDescriptor { Expressions = expressions, EventTypes = eventTypes };
            return await webApiClient.Post<EventReportDescriptor, PagedResponse<EventReportResult>>(uri, descriptor, cancellationToken);
        }
    }
}
