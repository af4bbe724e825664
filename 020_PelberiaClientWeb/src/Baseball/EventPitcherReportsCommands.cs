/*
 * Requests one page of pitcher reports from the baseball web API. The caller's expressions are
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
    public class EventPitcherReportsCommands<TPlayer> : IEventPitcherReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventPitcherReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Skip and take travel through the URI builder, not the body. A caller that omits them
            // sends null for both.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventpitcherreports", "render", source.ToString() }, skip, take);
            // The method is not async, so an exception from building the URI is thrown directly
            // rather than stored in the returned task.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(uri, expressions, cancellationToken);
        }
    }
}
