/*
 * Client-side wrapper that turns game work queue operations into HTTP calls under the operations
 * base address. Each public method builds a URL from UrlPath plus an action segment, adds query
 * and optional paging parameters through the uri builder, and returns the web API client's task
 * without awaiting it. Search and SearchNew share GetFilterParameters, which flattens a filter
 * into indexed query keys, while SearchByIdOrIid sends the filter as a JSON body instead. The web
 * client and uri builder are also handed to the ReadWriteCommands base, so both layers share the
 * same instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Operations.GameWorkQueue;

namespace Pelberia.Client.Web.Operations
{
    public class GameWorkQueueCommands : ReadWriteCommands<GameWorkQueueItem>, IGameWorkQueueCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public GameWorkQueueCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Rebuilt from settings on every access rather than cached, and it is the root for every
        /// URL built in this class.
        /// </summary>
        protected override string UrlPath { get { return settings.OperationsBaseAddress + "/game-work-queue"; } }

        public Task<PagedResponse<GameWorkQueueItem>> Search(GameWorkQueueQueryFilter filter)
        {
            var url = uriBuilder.Create(UrlPath, "search");
            var parameters = GetFilterParameters(filter);
            url = uriBuilder.AppendQueryParameters(url, parameters.ToArray());
            // A null filter passes null skip and take, and the remaining query is empty because
            // GetFilterParameters returns an empty dictionary.
            url = uriBuilder.AppendPagingParameters(url, filter?.Skip, filter?.Take);

            return webApiClient.Get<PagedResponse<GameWorkQueueItem>>(url);
        }

        /// <summary>
        /// Same URL building as Search, differing only in the search-new segment and the item type
        /// of the paged response.
        /// </summary>
        public Task<PagedResponse<GameWorkQueueSearchItem>> SearchNew(GameWorkQueueQueryFilter filter)
        {
            var url = uriBuilder.Create(UrlPath, "search-new");
            var parameters = GetFilterParameters(filter);
            url = uriBuilder.AppendQueryParameters(url, parameters.ToArray());
            url = uriBuilder.AppendPagingParameters(url, filter?.Skip, filter?.Take);

            return webApiClient.Get<PagedResponse<GameWorkQueueSearchItem>>(url);
        }

        public Task<Response<GameWorkQueueItem>> SearchByIdOrIid(string gameId, GameWorkQueueQueryFilter filter = null)
        {
            var url = uriBuilder.Create(UrlPath, "search-by-id-or-iid");
            var parameters = new Dictionary<string, string>() { { "gameId", gameId } };
            url = uriBuilder.AppendQueryParameters(url, parameters.ToArray());
            // The gameId goes in the query string, and the filter is posted as JSON; a null filter
            // sends an empty string body.
            return webApiClient.Post<Response<GameWorkQueueItem>>(url, filter != null ? JsonConvert.SerializeObject(filter) : string.Empty);
        }

        /// <summary>
        /// Arrays become indexed keys, for example SportIds of two entries gives sportIds[0] and
        /// sportIds[1], and each Sort entry gives two keys, fieldName and sortOrder. Enum values
        /// are sent as their integer values. Null or empty strings and arrays add nothing, and a
        /// null filter yields an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> GetFilterParameters(GameWorkQueueQueryFilter filter)
        {
            var parameters = new Dictionary<string, string>();
            if (filter != null)
            {
                if (!string.IsNullOrEmpty(filter.GameId)) { parameters.Add("gameId", filter.GameId); }
                if (!string.IsNullOrEmpty(filter.ChainId)) { parameters.Add("chainId", filter.ChainId); }

                if (filter.SportIds != null && filter.SportIds.Length > 0)
                {
                    for (int i = 0; i < filter.SportIds.Length; i++)
                    {
                        // Indexer assignment rather than Add, so a repeated key would overwrite
                        // instead of throwing; the index makes each key unique anyway.
                        parameters[$"sportIds[{i}]"] = filter.SportIds[i];
                    }
                }

                if (filter.JobTypes != null && filter.JobTypes.Length > 0)
                {
                    for (int i = 0; i < filter.JobTypes.Length; i++)
                    {
                        parameters[$"jobTypes[{i}]"] = ((int)filter.JobTypes[i]).ToString();
                    }
                }

                if (filter.JobStatuses != null && filter.JobStatuses.Length > 0)
                {
                    for (int i = 0; i < filter.JobStatuses.Length; i++)
                    {
                        parameters[$"jobStatuses[{i}]"] = ((int)filter.JobStatuses[i]).ToString();
                    }
                }

                if (filter.Sort != null && filter.Sort.Length > 0)
                {
                    for (int i = 0; i < filter.Sort.Length; i++)
                    {
                        parameters[$"sort[{i}].fieldName"] = filter.Sort[i].FieldName;
                        parameters[$"sort[{i}].sortOrder"] = ((int)filter.Sort[i].SortOrder).ToString();
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Both parameters are optional: each is added only when supplied, and the phase travels
        /// under the key phase. The POST has an empty body, and ct is the only cancellation passed
        /// through in this class.
        /// </summary>
        public Task<Response<JobRef>> RequestLoggingGame(string sportId, int? loggingPhase, CancellationToken ct = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "request-game");

            var parameters = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sportId)) parameters.Add("sportId", sportId);
            if (loggingPhase != null) parameters.Add("phase", loggingPhase.Value.ToString());

            url = uriBuilder.AppendQueryParameters(url, parameters.ToArray());

            return webApiClient.Post<Response<JobRef>>(url, string.Empty, ct);
        }

        /// <summary>
        /// The Obsolete attribute makes callers get a compiler warning; this overload PUTs the
        /// whole Job, while the other overload POSTs a JobUpdateRequest to a different endpoint.
        /// </summary>
        [Obsolete]
        public Task<Response> UpdateJob(Job job)
        {
            var url = uriBuilder.Create(UrlPath, "update-job");
            return webApiClient.Put<Job, Response>(url, job);
        }

        public Task<Response> UpdateJob(JobUpdateRequest jobUpdateRequest)
        {
            var url = uriBuilder.Create(UrlPath, "update-job-status-and-assignee");
            return webApiClient.Post<JobUpdateRequest, Response>(url, jobUpdateRequest);
        }

        public Task<PagedResponse<PublishedGame>> GetPublishedGames(DateTime publishedSince, int? skip = null, int? take = null)
        {
            var url = uriBuilder.Create(UrlPath, "published-games");
            // The "s" format writes yyyy-MM-ddTHH:mm:ss with no offset, so the DateTimeKind of
            // publishedSince is not carried to the server.
            var parameters = new Dictionary<string, string>() { { "since", publishedSince.ToString("s") } };

            url = uriBuilder.AppendQueryParameters(url, parameters.ToArray());
            url = uriBuilder.AppendPagingParameters(url, skip, take);

            return webApiClient.Get<PagedResponse<PublishedGame>>(url);
        }

        public Task<Response> OnLoggerTrackingCreated(GameWorkQueueLoggerTracking lt)
        {
            // Posts the tracking record itself as the body to a nested notify path.
            var url = uriBuilder.Create(UrlPath, "notify/loggertracking");
            return webApiClient.Post<GameWorkQueueLoggerTracking, Response>(url, lt);
        }
    }
}
