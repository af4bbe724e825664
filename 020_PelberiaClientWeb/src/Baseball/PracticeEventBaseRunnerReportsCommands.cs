/*
 * Posts report expressions to the baseball web API's practice event base runner endpoint and
 * returns one page of per-player reports, typed by the caller's player class. GenerateReport
 * builds the address from the base address, the source and the paging values.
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
    public class PracticeEventBaseRunnerReportsCommands<TPlayer> : IPracticeEventBaseRunnerReportsCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeEventBaseRunnerReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
            this.settings = settings;
        }

        public Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The Post task is returned directly rather than awaited. An exception while building
            // the address is therefore thrown to the caller at once, and request failures surface
            // when the task is awaited.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practiceeventbaserunnerreports", "render", source.ToString() }, skip, take);

            return webApiClient.Post<IEnumerable<string>, PagedResponse<EventPlayerReport<TPlayer>>>(url, expressions, cancellationToken);
        }
    }
}
