/*
 * Client for QA reports in the operations service, supporting fetch by id, create, update and
 * search. Each call builds its URI from UrlPath and sends the id as a path segment or the report
 * or query object as a typed body; none of the calls takes a cancellation token.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations.QaReports;

namespace Pelberia.Client.Web.Operations.QA
{
    public class QaReportsCommands : IQaReportsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="QaReportsCommands"/> class.
        /// </summary>
        /// <param name="webApiClient">web api client</param>
        /// <param name="settings">web client settings</param>
        /// <param name="uriBuilder">uri builder</param>
        public QaReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Base URL Path
        /// </summary>
        protected string UrlPath => $"{settings.OperationsBaseAddress}/qa/qa-reports";
        /// <summary>
        /// Get QaReport by id
        /// </summary>
        /// <param name="id">id</param>
        public Task<Response<QaReport>> GetById(string id)
        {
            // The id is appended as a path segment, not as a query parameter.
            var path = uriBuilder.Create(UrlPath, id);
            return webApiClient.Get<Response<QaReport>>(path);
        }

        public Task<Response<string>> Create(QaReport qaReport)
        {
            var path = uriBuilder.Create(UrlPath);
            return webApiClient.Post<QaReport, Response<string>>(path, qaReport);
        }

        /// <summary>
        /// Update PUTs to the same base path as Create with no id in the URL, so the report body
        /// alone has to identify which report changes.
        /// </summary>
        public Task<Response> Update(QaReport qaReport)
        {
            var path = uriBuilder.Create(UrlPath);
            return webApiClient.Put<QaReport, Response>(path, qaReport);
        }

        public Task<PagedResponse<QaReport>> Search(QaReportSearchQuery searchParams)
        {
            var path = uriBuilder.Create(UrlPath, "search");
            // Search is a POST with the query object as its body, so the filters are not put in
            // the query string, unlike the other clients here.
            return webApiClient.Post<QaReportSearchQuery, PagedResponse<QaReport>>(path, searchParams);
        }
    }
}
