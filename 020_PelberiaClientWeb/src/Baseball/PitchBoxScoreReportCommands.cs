/*
 * Renders a pitch box score report by posting filter expressions to a route ending in the source
 * name, and returns the result rows as one unpaged list.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Client.Web.Transport;
using LanvaLix.Baseball.Consolidated.Source;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball
{
    public class PitchBoxScoreReportCommands : IPitchBoxScoreReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchBoxScoreReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The expression list is sent unchanged as the body, and no skip or take is sent, so the
        /// full report arrives in a single response.
        /// </summary>
        public async Task<List<PitchBoxscoreReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "pitchboxscorereport", "render", source.ToString());

            return await webApiClient.Post<List<string>, List<PitchBoxscoreReportResult>>(url, expressions, cancellationToken);
        }
    }
}
