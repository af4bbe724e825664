/*
 * Client for basketball logger activity in the payroll service. It extends
 * ReadOnlyCommands<BasketballLoggerTracking> and overrides UrlPath with the activity route. It
 * adds calls that post clock and client tracking records as request bodies, search tracking
 * entries with filters and paging, and list the loggers on a game for a phase. TrackActivity and
 * GetLoggingHistory throw instead of sending a request.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix.Payroll;

#endregion

namespace Pelberia.Client.Web.Operations.Basketball
{
    public class BasketballLoggerTrackingCommands : ReadOnlyCommands<BasketballLoggerTracking>,
        IBasketballLoggerTrackingCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Built from PayrollBaseAddress, not OperationsBaseAddress, even though the namespace is
        /// Operations.
        /// </summary>
        protected override string UrlPath => $"{settings.PayrollBaseAddress}/basketball/loggers/activity";

        public BasketballLoggerTrackingCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task TrackClock(BasketballLoggerClockTracking loggerClock)
        {
            var path = uriBuilder.Create(UrlPath, "clockex");
            return webApiClient.Post(path, loggerClock);
        }

        public Task TrackBasketballActivity(BasketballLoggerClientTracking basketballLoggerClientTracking)
        {
            var path = uriBuilder.Create(UrlPath, "track");
            return webApiClient.Post(path, basketballLoggerClientTracking);
        }

        public Task<LanvaLix.Response> TrackActivity(BasketballLoggerTracking activity, CancellationToken cancellationToken = default)
        {
            // The method is not async, so the NotSupportedException is thrown at call time and no
            // task is returned.
            throw new NotSupportedException();
        }

        public Task<LanvaLix.PagedResponse<BasketballLoggerTracking>> Search(string loggerId, string jobId, string gameId, DateTime? timestampFrom, LoggerTrackingActionType[] actionTypes, 
            LoggerTrackingActionCategory[] actionCategories, int? skip, int? take, CancellationToken cancellationToken = default)
        {
            var path = uriBuilder.Create(UrlPath, "search");

            // Null filters are still added as keys with null values; timestampFrom uses an
            // invariant 24-hour format with whole seconds and no offset.
            var query = new Dictionary<string, string>()
            {
                ["loggerId"] = loggerId,
                ["jobId"] = jobId,
                ["gameId"] = gameId,
                ["timestampFrom"] = timestampFrom?.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
            };

            // A null array makes the lifted comparison false, so null and empty arrays both add
            // nothing. Each element becomes an indexed key holding its integer value, so two types
            // give actionTypes[0] and actionTypes[1].
            if(actionTypes?.Length > 0)
            {
                for (var i = 0; i < actionTypes.Length; ++i)
                    query[$"actionTypes[{i}]"] = ((int)actionTypes[i]).ToString();
            }
            if (actionCategories?.Length > 0)
            {
                for (var i = 0; i < actionCategories.Length; ++i)
                    query[$"actionCategories[{i}]"] = ((int)actionCategories[i]).ToString();
            }

            path = uriBuilder.AppendQueryParameters(path, query.ToArray());
            // Paging is appended after the filter parameters, with skip and take passed through
            // unchanged.
            path = uriBuilder.AppendPagingParameters(path, skip, take);

            return webApiClient.Get<LanvaLix.PagedResponse<BasketballLoggerTracking>>(path);
        }

        public Task<LanvaLix.PagedResponse<LanvaLix.Operations.Logger>> GetLoggersOnGameByPhase(int gameIid, LoggerTrackingActionType phase)
        {
            var path = uriBuilder.Create(UrlPath, "loggersongame");

            // Here phase is sent by enum member name, while Search sends action types as integers.
            var query = new Dictionary<string, string>()
            {
                ["gameIid"] = gameIid.ToString(),
                ["phase"] = phase.ToString(),
            };

            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Get<LanvaLix.PagedResponse<LanvaLix.Operations.Logger>>(path);
        }

        public Task<LanvaLix.PagedResponse<LoggingHistory>> GetLoggingHistory(int gameIid)
        {
            throw new NotSupportedException();
        }
    }
}
