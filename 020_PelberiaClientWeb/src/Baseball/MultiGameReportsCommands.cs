/*
 * Renders a paged multi-game event report on the baseball service. It wraps the filter expressions
 * and the wanted event types in one descriptor and posts it to a route ending in the source name,
 * with skip and take in the URL.
 */
using System;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball
{
    public class MultiGameReportsCommands : IMultiGameReportsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public MultiGameReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Skip and take have no defaults here, so callers must pass them, even as null.
        /// </summary>
        public async Task<PagedResponse<EventReportResult>> GenerateReport(List<string> expressions, Source source, EventType[] eventTypes, int? skip, int? take, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "eventreport", "multigame", "render", source.ToString() }, skip, take);

            // Expressions and event types are posted together because this route takes one
            // descriptor body, not a bare expression list as the single-list report commands do.
            var descriptor = new EventReportDescriptor
            {
                Expressions = expressions,
                EventTypes = eventTypes
            };

            return await webApiClient.Post<EventReportDescriptor, PagedResponse<EventReportResult>>(url, descriptor, cancellationToken);
        }
    }
}
