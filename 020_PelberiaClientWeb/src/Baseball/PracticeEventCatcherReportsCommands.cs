/*
 * Posts report expressions to the baseball web API's practice event catcher endpoint and returns
 * one page of per-player reports, typed by the caller's player class. The constructor stores its
 * three collaborators, and each call builds a fresh address.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Baseball
{
    public class PracticeEventCatcherReportsCommands<TPlayer> : IPracticeEventCatcherReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeEventCatcherReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The segment "practiceeventcatcherreports" selects the catcher variant, and a null
            // skip or take is passed to the URI builder as is.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practiceeventcatcherreports", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(url, expressions, cancellationToken);
        }
    }
}
