/*
 * Sends base running report expressions to the baseball web API's render route for one source and
 * returns the report rows from the response. No paging is applied, and there is no state beyond
 * the three injected collaborators.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Model = LanvaLix.Baseball;
using Consolidated = LanvaLix.Baseball.Consolidated;
using Pelberia.Api.Commands;

namespace Pelberia.Client.Web.Baseball
{
    public class BaseRunningReportCommands : IBaseRunningReportCommands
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
        public BaseRunningReportCommands(
            Transport.IWebApiClient webApiClient,
            IWebClientSettings settings,
            Transport.IUriBuilder uriBuilder)
        {
            // These references are kept unchanged for the object's lifetime, and GenerateReport is
            // their only user.
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Generates base running report and renders result.
        /// </summary>
        /// <param name="expressions">Expressions.</param>
        /// <param name="source">Source.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Base running report result entities.</returns>
        public async Task<List<Consolidated.Reports.BaseRunningReportResult>> GenerateReport(
        List<string> expressions, LanvaLix.Source source,
        CancellationToken cancellationToken = default)
        {
            // This uses the Create overload that takes only segments, so no skip or take reaches
            // the address. The segments after the base address are the route, the action and the
            // source text.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, "baserunningreport", "render", source.ToString());
            // The expressions list is posted as the body without change. An empty list is sent as
            // it is, and the server decides the result.
            return await webApiClient.Post<List<string>, List<Consolidated.Reports.BaseRunningReportResult>>(uri, expressions, cancellationToken);
        }
    }
}
