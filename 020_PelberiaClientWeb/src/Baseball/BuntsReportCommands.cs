/*
 * Sends bunts report requests to the baseball web API and returns the results. Each method builds
 * a URI from the configured baseball base address, a fixed route and the source, then posts the
 * caller's expression list and returns the deserialized list of results. The constructor stores
 * the three dependencies once, and both methods share them.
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
    public class BuntsReportCommands : IBuntsReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public BuntsReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<BuntsReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // The expressions go in the request body rather than the URI, so only the route and
            // the source decide which server endpoint is hit.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "buntsreport", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<BuntsReportResult>>(uri, expressions, cancellationToken);
        }

        public async Task<List<BuntsReportResult>> GenerateFielderBuntsReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // The body and result type match GenerateReport. Only the extra fielders segment
            // selects a different server route.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "buntsreport", "fielders", "render", source.ToString() });
            return await webApiClient.Post<List<string>, List<BuntsReportResult>>(uri, expressions, cancellationToken);
        }
    }
}
