/*
 * Requests a fielder report from the baseball service. The expression strings are POSTed to
 * practiceeventfielderreports/render/{source} under the base address. The reply is returned as a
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
    public class PracticeEventFielderReportsCommands<TPlayer> : IPracticeEventFielderReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeEventFielderReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(
            IEnumerable<string> expressions,
            Source source,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The Source enum's member name becomes the last segment; skip and take are handed
            // unchanged to this Create overload rather than added with AppendPagingParameters.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practiceeventfielderreports", "render", source.ToString() }, skip, take);
            // The expressions are the whole POST body; the task is returned without awaiting.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(url, expressions, cancellationToken);
        }
    }
}
