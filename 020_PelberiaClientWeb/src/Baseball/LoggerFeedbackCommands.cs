/*
 * Posts logger feedback queries to the baseball service and returns paged results. The summary
 * call takes filter expressions, and the details call takes a descriptor. Each builds its URL in
 * stages: base address and route first, then the optional sort, then the paging values, with each
 * builder call returning a new URL that replaces the previous one.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball
{
    public class LoggerFeedbackCommands : ILoggerFeedbackCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public LoggerFeedbackCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<LoggerFeedbackReport>> PostLoggerFeedbackReport(List<string> expressions, string sort = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "loggerfeedback", "render");

            // Only a null or empty sort is skipped. A whitespace-only value is still appended as a
            // sort parameter.
            if (!string.IsNullOrEmpty(sort))
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("sort", sort));
            }

            // Paging is appended after the sort, so when both are present the sort parameter comes
            // first in the query.
            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return await webApiClient.Post<List<string>, PagedResponse<LoggerFeedbackReport>>(url, expressions, cancellationToken);
        }

        /// <summary>
        /// Unlike the summary report, this route has no sort option and no source segment, and the
        /// filter travels inside the descriptor body instead of as a bare expression list.
        /// </summary>
        public async Task<PagedResponse<LoggerFeedbackDetailsGroup>> PostLoggerFeedbackDetailsReport(LoggerFeedbackDetailsDescriptor descriptor, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "loggerfeedbackdetails", "render");

            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return await webApiClient.Post<LoggerFeedbackDetailsDescriptor, PagedResponse<LoggerFeedbackDetailsGroup>>(url, descriptor, cancellationToken);
        }
    }
}
