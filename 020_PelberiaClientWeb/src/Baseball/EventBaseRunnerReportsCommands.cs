/*
 * Requests one page of base runner reports from the baseball web API. The expression list is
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
    public class EventBaseRunnerReportsCommands<TPlayer> : IEventBaseRunnerReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventBaseRunnerReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Skip and take are handed to the URI builder, not put in the body. Both default to
            // null, and null values are passed through unchanged.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventbaserunnerreports", "render", source.ToString() }, skip, take);
            // The method is not async, so an exception thrown while building the URI reaches the
            // caller directly rather than through the returned task.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(uri, expressions, cancellationToken);
        }
    }
}
