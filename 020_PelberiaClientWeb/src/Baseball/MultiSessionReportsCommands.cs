/*
 * Renders a paged multi-session practice event report. It reuses the same descriptor shape as the
 * multi-game report, but posts to the practice event route and reads practice event results back.
 */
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
    public class MultiSessionReportsCommands : IMultiSessionReportsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public MultiSessionReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Skip and take have no defaults and are passed to the builder's paging overload along
        /// with the route segments, and the source name is the last path segment.
        /// </summary>
        public async Task<PagedResponse<PracticeEventReportResult>> GenerateReport(List<string> expressions, Source source, EventType[] eventTypes, int? skip, int? take, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practiceeventreport", "multisession", "render", source.ToString() }, skip, take);

            // The event types array and expression list are stored as given, so null or empty
            // values are passed to the service unchanged.
            var descriptor = new EventReportDescriptor
            {
                Expressions = expressions,
                EventTypes = eventTypes
            };

            return await webApiClient.Post<EventReportDescriptor, PagedResponse<PracticeEventReportResult>>(url, descriptor, cancellationToken);
        }
    }
}
