/*
 * Client-side wrapper for a payroll logger-activity endpoint. TrackActivity posts one activity
 * record. Search turns its filter arguments into query-string entries plus paging, then issues a
 * GET. Both methods build their URL from UrlPath through the shared uri builder, and Search
 * returns the web client's task directly.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Payroll;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Operations
{
    /// <summary>
    /// Inherits read-only operations from ReadOnlyCommands, which is given the same client and uri
    /// builder; the copies kept here serve the two extra operations.
    /// </summary>
    public class BaseballLoggerTrackingCommands : ReadOnlyCommands<BaseballLoggerTracking>, IBaseballLoggerTrackingCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public BaseballLoggerTrackingCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Evaluated on each access, so a changed payroll base address takes effect on the next
        /// request; track and search are appended to it as further segments.
        /// </summary>
        protected override string UrlPath => settings.PayrollBaseAddress + "/baseball/loggers/activity";

        public async Task<Response> TrackActivity(BaseballLoggerTracking activity, CancellationToken cancellationToken = default)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            // Null is rejected above before any URL is built, so no request is sent for a missing
            // activity.
            var url = uriBuilder.Create(UrlPath, "track");
            // The caller's cancellation token is passed on to the request.
            return await webApiClient.Post<LoggerTracking, Response>(url, activity, cancellationToken);
        }

        public Task<PagedResponse<BaseballLoggerTracking>> Search(
            string loggerId,
            string jobId,
            string gameId,
            DateTime? timestampFrom,
            LoggerTrackingActionType[] actionTypes,
            LoggerTrackingActionCategory[] actionCategories,
            int? skip,
            int? take,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "search");
            // Every filter key is added even when its value is null, leaving absent filters to
            // AppendQueryParameters. The timestamp is formatted with the invariant culture, to
            // whole seconds with no offset or fraction.
            var queryParams = new Dictionary<string, string>()
            {
                ["loggerId"] = loggerId,
                ["jobId"] = jobId,
                ["gameId"] = gameId,
                ["timestampFrom"] = timestampFrom.HasValue ? timestampFrom.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : null
            };

            // Enum arrays become indexed keys carrying numeric values: two types give
            // actionTypes[0] and actionTypes[1]. A null or empty array adds nothing.
            if (actionTypes != null && actionTypes.Length > 0)
            {

                for (int i = 0; i < actionTypes.Length; i++)
                {                 
                    queryParams[$"actionTypes[{i}]"] = ((int)actionTypes[i]).ToString();
                }

            }
            if (actionCategories != null && actionCategories.Length > 0)
            {
                for (int i = 0; i < actionCategories.Length; i++)
                {
                    queryParams[$"actionCategories[{i}]"] = ((int)actionCategories[i]).ToString();
                }
            }

            url = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            // Paging is appended after the filters, onto the already extended URL.
            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return webApiClient.Get<PagedResponse<BaseballLoggerTracking>>(url, cancellationToken);
        }
    }
}
