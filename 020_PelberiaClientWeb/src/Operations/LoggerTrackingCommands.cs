/*
 * Builds payroll logger-activity requests under settings.PayrollBaseAddress plus
 * /loggers/activity. TrackActivity posts one activity to the track address. Search turns its
 * filters into query and paging parameters for a GET. Read-only lookups come from the
 * ReadOnlyCommands<LoggerTracking> base, which gets the same client and builder.
 */
using Pelberia.Api.Commands.Operations;
using LanvaLix;
using LanvaLix.Payroll;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Operations
{
    /// <summary>
    /// Provides web request implementations for logger tracking commands
    /// </summary>
    public class LoggerTrackingCommands : ReadOnlyCommands<LoggerTracking>, ILoggerTrackingCommands
    {
        /// <summary>
        /// Kept here as well as passed to the base, so the two methods below can send their own
        /// requests.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public LoggerTrackingCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <inheritdoc />
        protected override string UrlPath => $"{settings.PayrollBaseAddress}/loggers/activity";

        /// <inheritdoc />
        public async Task<Response> TrackActivity(LoggerTracking activity, CancellationToken cancellationToken = default)
        {           
            // A null activity is rejected before any address is built.
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));

            var uri = uriBuilder.Create(UrlPath, "track");
            return await webApiClient.Post<LoggerTracking, Response>(uri, activity);            
        }

        /// <inheritdoc />
        public Task<PagedResponse<LoggerTracking>> Search(
            string loggerId, 
            string jobId, 
            string gameId,
            DateTime? timestampFrom, 
            LoggerTrackingActionType[] actionTypes,
            LoggerTrackingActionCategory[] actionCategories,
            int? skip, 
            int? take,
            CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath, "search");
            // All four scalar filters are always keyed, with a null value when not supplied.
            // timestampFrom uses a fixed pattern with the invariant culture, so the text does not
            // change with the current culture.
            var queryParameters = new Dictionary<string, string>
            {
                ["loggerId"] = loggerId,
                ["jobId"] = jobId,
                ["gameId"] = gameId,
                ["timestampFrom"] = timestampFrom?.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
            };

            if (actionTypes != null && actionTypes.Length > 0)
            {
                // Each value is cast to int and sent under an indexed key: two action types with
                // values 1 and 4 give actionTypes[0]=1 and actionTypes[1]=4. Categories follow the
                // same pattern.
                for (var i = 0; i < actionTypes.Length; i++)
                    queryParameters[$"actionTypes[{i}]"] = ((int)actionTypes[i]).ToString();
            }
            if (actionCategories != null && actionCategories.Length > 0)
            {
                for (var i = 0; i < actionCategories.Length; i++)
                    queryParameters[$"actionCategories[{i}]"] = ((int)actionCategories[i]).ToString();
            }

            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
            // Paging is appended after all the filters.
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<LoggerTracking>>(uri);
        }
    }
}
