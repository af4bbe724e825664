/*
 * Sends a list of report expressions to the baseball web API and returns the pitch limit report
 * results it answers with. The constructor stores the client, the settings and the URI builder,
 * and GenerateReport combines them into one POST per call.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Client.Web.Baseball
{
    public class PitchLimitReportCommands : IPitchLimitReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchLimitReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<PitchLimitReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = new CancellationToken())
        {
            // The address joins the configured baseball base address with "pitchlimitreport",
            // "render" and the source's string form. Each source value therefore selects its own
            // endpoint.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchlimitreport", "render", source.ToString() });

            return await webApiClient.Post<List<string>, List<PitchLimitReportResult>>(url, expressions, cancellationToken);
        }
    }
}
