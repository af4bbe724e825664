/*
 * Requests one page of batter reports from the baseball web API. The caller's expressions are
 * posted as the body, and the reply is a PagedResponse of per-player reports typed to the chosen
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
    public class EventBatterReportsCommands<TPlayer> : IEventBatterReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventBatterReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Paging values go to the URI builder alongside the route segments. When skip and take
            // are left at their default, both arrive there as null.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventbatterreports", "render", source.ToString() }, skip, take);
            // This method awaits the post, unlike the base runner, fielder, pitcher and game
            // report commands, so an exception from building the URI surfaces through the returned
            // task.
            return await webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(uri, expressions, cancellationToken);
        }
    }
}
