/*
 * Requests one page of fielder reports from the baseball web API. The caller's expressions are
 * posted as the body, and the reply is a PagedResponse of per-player reports typed to the caller's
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
    public class EventFielderReportsCommands<TPlayer> : IEventFielderReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventFielderReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Paging values go to the URI builder next to the route segments. Omitted skip and
            // take are passed on as null.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventfielderreports", "render", source.ToString() }, skip, take);
            // The method is not async and returns the post's task directly, so an exception raised
            // while building the URI is thrown synchronously to the caller.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(uri, expressions, cancellationToken);
        }
    }
}
