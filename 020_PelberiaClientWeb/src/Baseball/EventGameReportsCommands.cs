/*
 * Requests pages of event game reports from the baseball web API, typed to the caller's
 * BatballGame subtype. Only GenerateReport contacts the server. The interface's server report
 * member is not supported in this client.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using LanvaLix.Sport.Baseball;

namespace Pelberia.Client.Web.Baseball
{
    public class EventGameReportsCommands<TGame> : IEventGameReportsCommands<TGame>
        where TGame : BatballGame
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventGameReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<EventGameReport<TGame>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The expressions form the post body, while skip and take go to the URI builder and
            // remain null when omitted.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventgamereports", "render", source.ToString() }, skip, take);
            return webApiClient.Post<IEnumerable<string>, PagedResponse<EventGameReport<TGame>>>(uri, expressions, cancellationToken);
        }

        public Task<List<EventGameReport<TGame>>> GenerateServerReport(IEnumerable<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            // Throws NotSupportedException on every call without using its arguments. Code holding
            // this client through the interface must use GenerateReport instead.
            throw new NotSupportedException();
        }
    }
}
