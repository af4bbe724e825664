/*
 * Posts report expressions to the baseball web API's pitching report endpoint for the given source
 * and returns the pitching report results. Construction only stores the client, settings and URI
 * builder, and each GenerateReport call builds its own address.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Client.Web.Baseball
{
    public class PitchingReportCommands : IPitchingReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchingReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<PitchingReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = new CancellationToken())
        {
            // "pitchingreport" differs from the "pitchreport" segment of the pitch report client,
            // so this call reaches a separate endpoint with its own unpaged result type.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchingreport", "render", source.ToString() });

            return await webApiClient.Post<List<string>, List<PitchingReportResult>>(url, expressions, cancellationToken);
        }
    }
}
