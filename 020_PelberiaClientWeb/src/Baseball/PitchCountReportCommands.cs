/*
 * Renders pitch count reports in a standard and a fielder variant. Both post a list of filter
 * expressions and return the rows as one unpaged list of the same result type.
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
    public class PitchCountReportCommands : IPitchCountReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchCountReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The route is the base address, pitchcountreport and render, plus the source name.
        /// </summary>
        public async Task<List<PitchCountReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "pitchcountreport", "render", source.ToString());

            return await webApiClient.Post<List<string>, List<PitchCountReportResult>>(url, expressions, cancellationToken);
        }

        /// <summary>
        /// The route adds a fielder segment before render but keeps the same body and result type,
        /// so callers can switch variants without changing inputs or how they read results.
        /// </summary>
        public async Task<List<PitchCountReportResult>> GenerateFielderCountReport(List<string> expressions, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "pitchcountreport", "fielder", "render", source.ToString());

            return await webApiClient.Post<List<string>, List<PitchCountReportResult>>(url, expressions, cancellationToken);
        }
    }
}
