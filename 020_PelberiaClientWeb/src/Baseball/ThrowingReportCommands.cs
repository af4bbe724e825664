/*
 * Asks the baseball service to render throwing reports. The address is the baseball base plus
 * throwingreport/render/{source}, the list of expression strings is posted as the body, and a list
 * of results is returned.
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
    public class ThrowingReportCommands : IThrowingReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ThrowingReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<ThrowingReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // source.ToString gives the enum member's name, so the name, not its number, becomes
            // the last path segment.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, "throwingreport", "render", source.ToString());
            return await webApiClient.Post<List<string>, List<ThrowingReportResult>>(uri, expressions, cancellationToken);
        }
    }
}
