/*
 * Requests one page of catcher reports from the baseball web API. The caller's expressions are
 * posted as the body, and the result is a PagedResponse of per-player reports typed to the chosen
 * BatballPlayer subtype.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Baseball
{
    public class EventCatcherReportsCommands<TPlayer> : IEventCatcherReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventCatcherReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Skip and take are passed to the URI builder together with the route segments and
            // stay null when omitted.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventcatcherreports", "render", source.ToString() }, skip, take);
            // The awaited post means an exception from building the URI is delivered through the
            // returned task rather than thrown before it exists.
            return await webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(uri, expressions, cancellationToken);
        }
    }
}
