/*
 * Renders a hitting report on the baseball service by posting a list of filter expressions and
 * returning the result rows, with no paging.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball
{
    public class HittingReportCommands : IHittingReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public HittingReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The URL is the base address plus the hittingreport and render segments and the source
        /// name. The whole result comes back as one list, so a large report is not split into
        /// pages.
        /// </summary>
        public async Task<List<HittingReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "hittingreport", "render", source.ToString());

            return await webApiClient.Post<List<string>, List<HittingReportResult>>(url, expressions, cancellationToken);
        }
    }
}
