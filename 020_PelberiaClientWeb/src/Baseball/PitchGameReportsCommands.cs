/*
 * Renders paged pitch game reports, each typed by the caller's game class. Reports come only from
 * the paged render route. The server-report method is declared but rejects every call.
 */
using System;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport.Baseball;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball
{
    public class PitchGameReportsCommands<TGame> : IPitchGameReportsCommands<TGame>
        where TGame : BatballGame
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchGameReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Posts the bare expression list, with skip and take on the URL through the builder's
        /// paging overload. Each returned report is read as PitchGameReport of TGame.
        /// </summary>
        public async Task<PagedResponse<PitchGameReport<TGame>>> GenerateReport(List<string> expressions, Source source, int? skip, int? take, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchgamereports", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<List<string>, PagedResponse<PitchGameReport<TGame>>>(url, expressions, cancellationToken);
        }

        /// <summary>
        /// Throws NotSupportedException on every call without contacting the service, so callers
        /// needing pitch game reports must use GenerateReport.
        /// </summary>
        public Task<List<PitchGameReport<TGame>>> GenerateServerReport(List<string> expressions, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }
    }
}
