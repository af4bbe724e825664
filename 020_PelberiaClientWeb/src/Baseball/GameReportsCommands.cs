/*
 * Requests one page of started game reports from the baseball web API, typed to the caller's
 * BatballGame subtype. The expressions are posted as the body, and the source and paging shape the
 * URI.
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
    public class GameReportsCommands<TGame> : IGameReportsCommands<TGame>
        where TGame : BatballGame
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public GameReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }
        

        public Task<PagedResponse<GameReport<TGame>>> StartedGames(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The route is gamereports, started and then the source, with no render segment. Skip
            // and take go to the URI builder and stay null when omitted.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "gamereports", "started", source.ToString() }, skip, take);
            // The method is not async, so an exception from building the URI is thrown straight to
            // the caller instead of through the returned task.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<GameReport<TGame>>>(uri, expressions, cancellationToken);
        }
    }
}
