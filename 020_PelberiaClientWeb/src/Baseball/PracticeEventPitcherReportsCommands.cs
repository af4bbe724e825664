/*
 * Requests a pitcher report from the baseball service. The expression strings are POSTed to
 * practiceeventpitcherreports/render/{source} under the base address. The reply is returned as a
 * paged list of per-player report rows typed by TPlayer.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Baseball
{
    public class PracticeEventPitcherReportsCommands<TPlayer> : IPracticeEventPitcherReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeEventPitcherReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
            this.settings = settings;
        }

        public Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = null, int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The Source enum's member name is the final segment; skip and take go straight to the
            // Create overload.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practiceeventpitcherreports", "render", source.ToString() }, skip, take);
            // The expressions are sent as the POST body, and the client's task is returned without
            // awaiting.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(url, expressions, cancellationToken);
        }
    }
}
