/*
 * Reports watched videos to the editor service under "/reports". One call posts a single report to
 * "videowatched", and the other posts an array of reports to "videowatched/bulk". Both calls
 * return the server's plain response.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public sealed class ReportsCommands : IReportsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;
        public ReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }
        private string UrlPath => $"{settings.EditorBaseAddress}/reports";

        public async Task<Response> ReportVideoWatched(ReportVideoWatchedRequest request, CancellationToken cancellationToken)
        {
            var uri = this.uriBuilder.Create(UrlPath, "videowatched");
            return await this.webApiClient.Post<ReportVideoWatchedRequest, Response>(uri, request, cancellationToken);
        }
        
        public async Task<Response> VideoWatchedBulk(ReportVideoWatchedRequest[] request, CancellationToken cancellationToken)
        {
            // The segments are the resource path, "videowatched" and "bulk", in that order. An
            // empty array is still posted.
            var uri = this.uriBuilder.Create(UrlPath, "videowatched", "bulk" );
            return await this.webApiClient.Post<ReportVideoWatchedRequest[], Response>(uri, request, cancellationToken);
        }
    }
}
