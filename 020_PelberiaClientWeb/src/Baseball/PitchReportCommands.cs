/*
 * Requests pitch reports for a list of expressions from the baseball web API, one page at a time,
 * typed by the event entity the caller chooses. GenerateReport builds the address from the stored
 * settings and URI builder and posts the expressions. GenerateServerReport is not offered by this
 * client and throws NotSupportedException.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Client.Web.Baseball
{
    public class PitchReportCommands<TEventEntity> : IPitchReportCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Skip and take go to the URI builder alongside the path rather than into the body, and a
        /// null for either is passed on as is. The result is a PagedResponse rather than a plain
        /// list.
        /// </summary>
        public async Task<PagedResponse<PitchReportResult<TEventEntity>>> GenerateReport(List<string> expressions, Source source, int? skip, int? take, CancellationToken cancellationToken = new CancellationToken())
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchreport", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<List<string>, PagedResponse<PitchReportResult<TEventEntity>>>(url, expressions, cancellationToken);
        }

        public Task<List<PitchReportResult<TEventEntity>>> GenerateServerReport(List<string> expressions, Source source, CancellationToken cancellationToken = default)
        {
            throw new System.NotSupportedException();
        }
    }
}
