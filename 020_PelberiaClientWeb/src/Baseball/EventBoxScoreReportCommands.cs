/*
 * Requests event box score reports from the baseball web API in two forms: a general report and a
 * user-scoped report. Both post the expression list and return the complete result list rather
 * than a page, so the reply holds every result the server produces for the expressions.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Client.Web.Baseball
{
    public class EventBoxScoreReportCommands : IEventBoxScoreReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventBoxScoreReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<EventBoxscoreReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // The source is the last path segment, after eventboxscorereport and render. No paging
            // values are sent for this report.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventboxscorereport", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<EventBoxscoreReportResult>>(uri, expressions, cancellationToken);
        }

        public async Task<List<EventBoxscoreReportResult>> GenerateUserScopedReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // The userscoped segment comes first, so this route differs from GenerateReport at its
            // very start rather than by a suffix. The body and result type are the same.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "userscoped", "eventboxscorereport", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<EventBoxscoreReportResult>>(uri, expressions, cancellationToken);
        }
    }
}
