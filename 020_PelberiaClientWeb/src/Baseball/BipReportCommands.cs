/*
 * Posts a list of BIP report expressions to the baseball web API's render route for the given
 * source and returns the result rows the server sends back. No paging values are sent, and the
 * three injected collaborators are the only state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Api.Commands;
using Model = LanvaLix.Baseball;
using Consolidated = LanvaLix.Baseball.Consolidated;

namespace Pelberia.Client.Web.Baseball
{
    public class BipReportCommands: IBipReportCommands
    {

        private readonly Transport.IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly Transport.IUriBuilder uriBuilder;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="webApiClient">Web API client.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="uriBuilder">URI builder.</param>
        public BipReportCommands(
            Transport.IWebApiClient webApiClient,
            IWebClientSettings settings,
            Transport.IUriBuilder uriBuilder)
        {
            // The references are kept as passed and used only by GenerateReport.
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Generates BIP report and renders result.
        /// </summary>
        /// <param name="expressions">Expressions.</param>
        /// <param name="source">Source.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>BIP report result entities.</returns>
        public async Task<List<Consolidated.Reports.BipReportResult>> GenerateReport(
                    List<string> expressions, LanvaLix.Source source,
                    CancellationToken cancellationToken = default)
        {
            // The segment-only Create overload is used here, so the address is the base address
            // followed by route, action and the source's ToString() text.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, "bipreport", "render", source.ToString());
            // The expression list is the POST body and is sent unchanged, even when it is empty.
            // The token goes through to the HTTP call.
            return await webApiClient.Post<List<string>, List<Consolidated.Reports.BipReportResult>>(uri, expressions, cancellationToken);
        }

    }
}
