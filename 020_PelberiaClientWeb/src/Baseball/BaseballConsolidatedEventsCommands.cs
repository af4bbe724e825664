/*
 * Client for consolidated baseball event entities, generic over any BatballEventEntity subtype.
 * Entity writes and the phase patches go to the consolidatedevents path; the create, update,
 * delete and SaveGameEvents calls also carry a noQaMode query flag. Per-game reads, deletes,
 * publishing and counters instead build a route from the base address through games, the game id
 * and the datasource name. Every method here hands a built URI to the injected web API client and
 * returns its task, keeping no state between calls beyond the three injected services.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Client.Web.Baseball
{
	public class BaseballConsolidatedEventsCommands<TEventEntity> : ReadWriteCommands<TEventEntity>, IBaseballConsolidatedEventsCommands<TEventEntity> where TEventEntity : BatballEventEntity
	{
		/// <summary>
		/// These are the same instances the constructor passes to the base class; the methods
		/// declared in this class use them to build URLs and send requests.
		/// </summary>
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		/// <summary>
		/// Evaluated on each access, so it follows the current BaseballBaseAddress. The entity
		/// writes, phase patches, GetPublic, Restore and both save calls in this class start from
		/// it.
		/// </summary>
		protected override string UrlPath => $"{this.settings.BaseballBaseAddress}/consolidatedevents";

		public BaseballConsolidatedEventsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
			: base(webApiClient, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		/// <summary>
		/// bool.ToString yields True or False, so noQaMode = true is sent as noQaMode=True. The
		/// single item is PUT to UrlPath itself, while the list overload below uses the extra bulk
		/// segment.
		/// </summary>
		public Task<Response> Update(TEventEntity item, bool noQaMode, CancellationToken cancellationToken = default)
		{
			const string NoQaModeKey = "noQaMode";
			var queryParams = new Dictionary<string, string>
				{
					{ NoQaModeKey, noQaMode.ToString() },
				};

			return this.webApiClient.Put<TEventEntity, Response>(this.uriBuilder.Create(this.UrlPath), item, queryParams, cancellationToken);
		}

		public Task<Response> Update(IEnumerable<TEventEntity> items, bool noQaMode, CancellationToken cancellationToken = default)
		{
			const string NoQaModeKey = "noQaMode";
			var queryParams = new Dictionary<string, string>
				{
					{ NoQaModeKey, noQaMode.ToString() },
				};

			return this.webApiClient.Put<IEnumerable<TEventEntity>, Response>(this.uriBuilder.Create(this.UrlPath, "bulk"), items, queryParams, cancellationToken);
		}

		/// <summary>
		/// Uses the same query flag as Update. The single entity is POSTed to UrlPath and the list
		/// overload below to UrlPath plus bulk, with the reply read as Response&lt;string&gt; and
		/// Response&lt;IEnumerable&lt;string&gt;&gt; respectively.
		/// </summary>
		public Task<Response<string>> Create(TEventEntity item, bool noQaMode, CancellationToken cancellationToken = default)
		{
			const string NoQaModeKey = "noQaMode";
			var queryParams = new Dictionary<string, string>
				{
					{ NoQaModeKey, noQaMode.ToString() },
				};

			return this.webApiClient.Post<TEventEntity, Response<string>>(this.uriBuilder.Create(this.UrlPath), item, queryParams, cancellationToken);
		}

		public Task<Response<IEnumerable<string>>> Create(IEnumerable<TEventEntity> items, bool noQaMode, CancellationToken cancellationToken = default)
		{
			const string NoQaModeKey = "noQaMode";
			var queryParams = new Dictionary<string, string>
				{
					{ NoQaModeKey, noQaMode.ToString() },
				};

			return this.webApiClient.Post<IEnumerable<TEventEntity>, Response<IEnumerable<string>>>(this.uriBuilder.Create(this.UrlPath, "bulk"), items, queryParams, cancellationToken);
		}

		/// <summary>
		/// The id is a path segment after UrlPath, and noQaMode travels as a query parameter
		/// alongside the DELETE.
		/// </summary>
		public Task Delete(string id, bool noQaMode, CancellationToken cancellationToken = default)
		{
			const string NoQaModeKey = "noQaMode";
			var queryParams = new Dictionary<string, string>
				{
					{ NoQaModeKey, noQaMode.ToString() },
				};

			return this.webApiClient.Delete(this.uriBuilder.Create(this.UrlPath, id), queryParams, cancellationToken);
		}

		/// <summary>
		/// The route is the base address, games, gameId, the datasource name, then
		/// consolidatedevents. onlyAtbats is added only when it has a value and is lower-cased, so
		/// true is sent as onlyAtbats=true. Paging parameters from skip and take are added last.
		/// </summary>
		public Task<PagedResponse<TEventEntity>> GetByGame(string gameId, Datasource source, bool? onlyAtbats = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, source.ToString(), "consolidatedevents");

			if (onlyAtbats.HasValue)
			{
				requestUrl = this.uriBuilder.AppendQueryParameters(requestUrl, new System.Collections.Generic.KeyValuePair<string, string>("onlyAtbats", onlyAtbats.Value.ToString().ToLower()));
			}

			requestUrl = this.uriBuilder.AppendPagingParameters(requestUrl, skip, take);

			return this.webApiClient.Get<PagedResponse<TEventEntity>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// Works the same way as GetByGame, except the final segment is publicconsolidatedevents.
		/// The query and paging handling is duplicated, so a change to one belongs in both.
		/// </summary>
		public Task<PagedResponse<TEventEntity>> GetPublicByGame(string gameId, Datasource source, bool? onlyAtbats = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, source.ToString(), "publicconsolidatedevents");

			if (onlyAtbats.HasValue)
			{
				requestUrl = this.uriBuilder.AppendQueryParameters(requestUrl, new System.Collections.Generic.KeyValuePair<string, string>("onlyAtbats", onlyAtbats.Value.ToString().ToLower()));
			}

			requestUrl = this.uriBuilder.AppendPagingParameters(requestUrl, skip, take);

			return this.webApiClient.Get<PagedResponse<TEventEntity>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// Targets the per-game route with a trailing delete segment and sends an HTTP DELETE with
		/// no noQaMode flag.
		/// </summary>
		public Task DeleteByGameAndSource(string gameId, Datasource source, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, source.ToString(), "consolidatedevents", "delete");

			return this.webApiClient.Delete(requestUrl, cancellationToken);
		}

		/// <summary>
		/// value is written into the path through bool.ToString, so the last segment is True or
		/// False. The POST body is an empty string and no query parameters are passed.
		/// </summary>
		public Task<Response<PublishResult>> Publish(string gameId, Datasource datasource, bool value, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, datasource.ToString(), "consolidatedevents", "publish", value.ToString());
			return this.webApiClient.Post<string, Response<PublishResult>>(requestUrl, string.Empty, null, cancellationToken);
		}

		/// <summary>
		/// Reads the publish counter object from the gameeventpublishcount segment under the
		/// per-game consolidatedevents route.
		/// </summary>
		public Task<Response<GameEventPublishCount>> GetGameEventPublishCount(string gameId, Datasource datasource, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, datasource.ToString(), "consolidatedevents", "gameeventpublishcount");
			return this.webApiClient.Get<Response<GameEventPublishCount>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// Uses the same per-game route as the publish count, ending in phase3logginginfo.
		/// </summary>
		public Task<Response<GameEventPhase3LoggingInfo>> GetPhase3LoggingInfo(string gameId, Datasource datasource, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, datasource.ToString(), "consolidatedevents", "phase3logginginfo");
			return this.webApiClient.Get<Response<GameEventPhase3LoggingInfo>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// The four phase patches send only the phase2 or phase3 shape of an event by HTTP PATCH.
		/// They go to UrlPath plus phase2, phase2bulk, phase3 or phase3bulk, with no noQaMode flag.
		/// </summary>
		public Task<Response> PatchPhase2(BaseballEventEntityPhase2 item, CancellationToken cancellationToken = default)
		{
			return this.webApiClient.Patch<BaseballEventEntityPhase2, Response>(this.uriBuilder.Create(this.UrlPath, "phase2"), item, cancellationToken);
		}

		public Task<Response> PatchPhase2Bulk(IEnumerable<BaseballEventEntityPhase2> items, CancellationToken cancellationToken = default)
		{
			return this.webApiClient.Patch<IEnumerable<BaseballEventEntityPhase2>, Response>(this.uriBuilder.Create(this.UrlPath, "phase2bulk"), items, cancellationToken);
		}

		public Task<Response> PatchPhase3(BaseballEventEntityPhase3 item, CancellationToken cancellationToken = default)
		{
			return this.webApiClient.Patch<BaseballEventEntityPhase3, Response>(this.uriBuilder.Create(this.UrlPath, "phase3"), item, cancellationToken);
		}

		public Task<Response> PatchPhase3Bulk(IEnumerable<BaseballEventEntityPhase3> items, CancellationToken cancellationToken = default)
		{
			return this.webApiClient.Patch<IEnumerable<BaseballEventEntityPhase3>, Response>(this.uriBuilder.Create(this.UrlPath, "phase3bulk"), items, cancellationToken);
		}

		/// <summary>
		/// Notes are read from the games route without a datasource segment and are paged by skip
		/// and take.
		/// </summary>
		public Task<PagedResponse<LoggerNote>> GetNotesByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BaseballBaseAddress, "games", gameId, "notes");
			requestUrl = this.uriBuilder.AppendPagingParameters(requestUrl, skip, take);
			return this.webApiClient.Get<PagedResponse<LoggerNote>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// The id list is the POST body. The segments publicbulk and get, together with the paging
		/// values, are handed to a single Create overload.
		/// </summary>
		public async Task<PagedResponse<TEventEntity>> GetPublic(IEnumerable<string> ids, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.UrlPath, new[] { "publicbulk", "get" }, skip, take);

			return await this.webApiClient.Post<IEnumerable<string>, PagedResponse<TEventEntity>>(requestUrl, ids, cancellationToken);
		}

		/// <summary>
		/// Uses the same route shape as the annotations restore: ids are PUT to UrlPath plus
		/// restore and bulk, and no result is returned.
		/// </summary>
		public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.UrlPath, "restore", "bulk");
			await this.webApiClient.Put(requestUrl, ids, cancellationToken);
		}

		/// <summary>
		/// Here the datasource and playerId are interpolated into one segment string with an
		/// optional query tail. For example, datasource name X, playerId p1 and sportId s give
		/// player/X/p1/mergegamesummaries?sportId=s. Only null omits the tail; an empty sportId
		/// still adds ?sportId=. sportId comes after cancellationToken, so callers who skip the
		/// token must pass sportId by name.
		/// </summary>
		public async Task<Response<IReadOnlyList<MergePlayerGameSummary>>> GetMergePlayerGameSummaries(
			string playerId,
			Datasource datasource,
			CancellationToken cancellationToken = default,
			string sportId = null)
		{
			var sportPath = sportId == null ? string.Empty : "?sportId=" + sportId;
			var requestUrl = this.uriBuilder.Create(
				this.settings.BaseballBaseAddress,
				$"player/{datasource}/{playerId}/mergegamesummaries{sportPath}");

			return await this.webApiClient.Get<Response<IReadOnlyList<MergePlayerGameSummary>>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// Combines deletions, updates and inserts into one SaveGameEventsRequest PUT to UrlPath
		/// plus save-game-events. noQaMode is sent as a query flag, defaulting to false and sent as
		/// False, and the reply is read as a list of strings.
		/// </summary>
		public Task<List<string>> SaveGameEvents(
			IEnumerable<string> eventIdsToDelete,
			IEnumerable<BaseballEventEntity> eventsToUpdate,
			IEnumerable<BaseballEventEntity> eventsToInsert,
			bool noQaMode = false,
			CancellationToken cancellationToken = default)
		{

			var url = this.uriBuilder.Create(this.UrlPath, "save-game-events");

			const string noQaModeKey = "noQaMode";
			var queryParams = new Dictionary<string, string>
			            {
				            { noQaModeKey, noQaMode.ToString() },
			            };

			// The spreads copy each input sequence into the request at this point, so lazy
			// sequences are enumerated before the request is sent.
			var request = new SaveGameEventsRequest
			              {
				              EventIdsToDelete = [..eventIdsToDelete],
				              EventsToUpdate = [..eventsToUpdate],
				              EventsToInsert = [..eventsToInsert],
			              };

			return this.webApiClient.Put<SaveGameEventsRequest, List<string>>(url, request, queryParams, cancellationToken);
		}

		/// <summary>
		/// Has the same shape as SaveGameEvents, but updates carry only the phase-2 form of an
		/// event. The segment is save-game-events-phase2, and no noQaMode query flag is sent.
		/// </summary>
		public Task<List<string>> SaveGameEventsPhase2(IEnumerable<string> eventIdsToDelete, IEnumerable<BaseballEventEntityPhase2> eventsToUpdate, IEnumerable<BaseballEventEntity> eventsToInsert,
			CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.UrlPath, "save-game-events-phase2");

			SaveGameEventsPhase2Request request = new()
			                                      {
				                                      EventIdsToDelete = [..eventIdsToDelete],
				                                      EventsToUpdate = [..eventsToUpdate],
				                                      EventsToInsert = [..eventsToInsert],
			                                      };

			return this.webApiClient.Put<SaveGameEventsPhase2Request, List<string>>(requestUrl, request, cancellationToken);
		}
	}
}
