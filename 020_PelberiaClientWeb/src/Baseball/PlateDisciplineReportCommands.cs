/*
 * Posts report expressions to the baseball web API's plate discipline report endpoint for the
 * given source and returns the result list. Each call builds a fresh address from the stored
 * readonly settings and URI builder.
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
    public class PlateDisciplineReportCommands : IPlateDisciplineReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PlateDisciplineReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<PlateDisciplineReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = new CancellationToken())
        {
            // With no skip or take, the address holds only the base address and the three path
            // segments.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "platedisciplinereport", "render", source.ToString() });

            return await webApiClient.Post<List<string>, List<PlateDisciplineReportResult>>(url, expressions, cancellationToken);
        }
    }
}
