/*
 * Posts report expressions to the baseball web API's practice event box score endpoint for the
 * given source and returns the box score results as a list. Construction only stores the client,
 * settings and URI builder.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Client.Web.Baseball
{
    public class PracticeEventBoxScoreReportCommands : IPracticeEventBoxScoreReportCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeEventBoxScoreReportCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<PracticeEventBoxScoreReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = new CancellationToken())
        {
            // No paging values go to the URI builder, so the answer is a plain list rather than a
            // paged response.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "practiceeventboxscorereport", "render", source.ToString() });

            return await webApiClient.Post<List<string>, List<PracticeEventBoxScoreReportResult>>(url, expressions, cancellationToken);
        }
    }
}
