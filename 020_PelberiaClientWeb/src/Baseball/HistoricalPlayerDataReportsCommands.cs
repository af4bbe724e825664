/*
 * Fetches historical pitcher or batter rows from the baseball service for a list of filter
 * expressions. Both methods build a URL from the configured baseball base address, a fixed set of
 * segments and the source, then POST the expression list as the body. The three collaborators are
 * set once in the constructor and only read afterwards, so one instance can serve both report
 * kinds.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball.HistoricalPlayerData;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball
{
    public class HistoricalPlayerDataReportsCommands : IHistoricalPlayerDataReportsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public HistoricalPlayerDataReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The route differs from the batter one only in its second segment. The expression list is
        /// passed through untouched, so an empty or null list reaches the web client exactly as
        /// given.
        /// </summary>
        public async Task<List<HistoricalPitcherDataResult>> GeneratePitcherReport(List<string> expressions, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "historicalplayerdata", "pitcher", "render", source.ToString());
            return await webApiClient.Post<List<string>, List<HistoricalPitcherDataResult>>(url, expressions, cancellationToken);
        }

        /// <summary>
        /// The source's string form becomes the last path segment, so the service picks its data
        /// source from the route rather than the body.
        /// </summary>
        public async Task<List<HistoricalBatterDataResult>> GenerateBatterReport(List<string> expressions, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "historicalplayerdata", "batter", "render", source.ToString());
            return await webApiClient.Post<List<string>, List<HistoricalBatterDataResult>>(url, expressions, cancellationToken);
        }
    }
}
