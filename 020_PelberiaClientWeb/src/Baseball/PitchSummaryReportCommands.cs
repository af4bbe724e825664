/*
 * Posts report expressions to the baseball web API's pitch summary report endpoint for a given
 * source and returns the list of results. The class holds only the injected client, settings and
 * URI builder, so calls share no state.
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
    public class PitchSummaryReportCommands : IPitchSummaryReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchSummaryReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<PitchSummaryReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // No skip or take is passed here, so the address carries only the path segments and
            // the response is a plain list.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchsummaryreport", "render", source.ToString() });

            return await webApiClient.Post<List<string>, List<PitchSummaryReportResult>>(url, expressions, cancellationToken);
        }
    }
}
