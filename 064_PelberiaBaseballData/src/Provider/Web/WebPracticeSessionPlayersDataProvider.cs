using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Practice;
using Pelberia.Baseball.Data;

namespace Pelberia.Baseball.Data.Provider.Web
{
    /// <summary>
    /// Web provider for practice session players data operations
    /// </summary>
    internal sealed class WebPracticeSessionPlayersDataProvider(ISynergyClient webClient, IdFactory idFactory)
        : WebDataProviderBase<PracticeSessionPlayer>(webClient, idFactory), IPracticeSessionPlayerDataProvider
    {
        #region IPracticeSessionPlayersDataProvider Implementation

        /// <summary>
        /// The web provider has no local counterpart, so asking for one through the interface
        /// always throws rather than returning this instance.
        /// </summary>
        IPracticeSessionPlayerDataProvider IPracticeSessionPlayerDataProvider.Local => throw new InvalidOperationException();

        /// <summary>
        /// Retrieves all PracticeSessionPlayers by sessions
        /// </summary>
        /// <param name="sessionIds">The practice session entity ids to retrieve</param>
        /// <param name="cancellation">A token to cancel the operation</param>
        public Task<IEnumerable<PracticeSessionPlayer>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            // An empty id set returns an empty result without a request, so callers may pass empty
            // batches freely.
            if (sessionIds.IsEmpty())
                return Task.FromResult(Enumerable.Empty<PracticeSessionPlayer>());

            // GetAll pages through the results, feeding each page's skip offset back into the
            // query until all players for the sessions are gathered.
            return _webClient.GetAll(o => _webClient.Baseball.PracticeSessionPlayers.GetByPracticeSessions(sessionIds, o.Skip, null, cancellation), null, null, cancellation);
        }

        /// <summary>
        /// Retrieves the starting PracticeSessionPlayers by sessions
        /// </summary>
        /// <param name="sessionIds">The practice session entity ids to retrieve</param>
        /// <param name="cancellation">A token to cancel the operation</param>
        public Task<IEnumerable<PracticeSessionPlayer>> GetStartingBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            if (sessionIds.IsEmpty())
                return Task.FromResult(Enumerable.Empty<PracticeSessionPlayer>());

            // Same paging as GetBySession, but the service filters to starting players only; an
            // empty session set still short-circuits above.
            return _webClient.GetAll(o => _webClient.Baseball.PracticeSessionPlayers.GetStartingByPracticeSessions(sessionIds, o.Skip, null, cancellation), null, null, cancellation);
        }

        /// <summary>
        /// Retrieves a batch of PracticeSessionPlayer entities by their ids
        /// </summary>
        /// <param name="ids">The batch of entity ids to retrieve</param>
        /// <param name="cancellation">A token to cancel the operation</param>
        public override Task<IEnumerable<PracticeSessionPlayer>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            if (ids.IsEmpty())
                return Task.FromResult(Enumerable.Empty<PracticeSessionPlayer>());

            // Paged fetch keyed by player ids; skipped entirely when the id set is empty.
            return _webClient.GetAll(o => _webClient.Baseball.PracticeSessionPlayers.Get(ids, o.Skip, null, cancellation), null, null, cancellation);
        }

        /// <summary>
        /// Submits a batch of PracticeSessionPlayer creations to the web service
        /// </summary>
        /// <param name="sessionPlayers">The batch of entities to create</param>
        protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<PracticeSessionPlayer> sessionPlayers)
        {
            // Birth dates on the embedded players are normalised before sending; the same step
            // runs on update so both paths submit matching player data.
            sessionPlayers.Select(sp => sp.Player).CleanupBirthDate();
            return _webClient.Baseball.PracticeSessionPlayers.Create(sessionPlayers);
        }

        /// <summary>
        /// Submits a batch of PracticeSessionPlayer updates to the web service
        /// </summary>
        /// <param name="sessionPlayers">The batch of entities to update</param>
        protected override Task<Response> UpdateCore(IEnumerable<PracticeSessionPlayer> sessionPlayers)
        {
            // Mirrors the insert path so updated players carry the same birth date cleanup as new
            // ones.
            sessionPlayers.Select(sp => sp.Player).CleanupBirthDate();
            return _webClient.Baseball.PracticeSessionPlayers.Update(sessionPlayers);
        }

        /// <summary>
        /// Deletes a batch of PracticeSessionPlayer entities by their ids
        /// </summary>
        /// <param name="sessionPlayerIds">The batch of entity ids to delete</param>
        public Task DeleteById(IEnumerable<string> sessionPlayerIds)
        {
            // No request is made for an empty set, which also covers DeleteBySession when the
            // sessions have no players.
            if (sessionPlayerIds.IsEmpty())
                return Task.CompletedTask;

            return _webClient.Baseball.PracticeSessionPlayers.Delete(sessionPlayerIds);
        }

        /// <summary>
        /// Deletes all practice session players in the collection of sessions
        /// </summary>
        /// <param name="sessionIds">A collection of practice session ids whose players will be delete</param>
        /// <param name="cleanChangeStore">Parameter retained in the interface, however is irrelevant in the web provider as it has no downstream components</param>
        public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
        {
            // The players are looked up first because deletion here is by player id, not by
            // session; cleanChangeStore plays no part.
            var players = await GetBySession(sessionIds);
            await DeleteById(players.Select(sp => sp.Id));
        }

        /// <summary>
        /// The session grouping is flattened, so ids from every session go out in one delete call.
        /// </summary>
        Task IPracticeSessionPlayerDataProvider.Delete(IReadOnlyDictionary<string, IEnumerable<string>> sessionPlayerIdsBySessionId) => DeleteById(sessionPlayerIdsBySessionId.SelectMany(x => x.Value));

        /// <summary>
        /// Restore deleted practice session playerIds
        /// </summary>
        /// <param name="sessionPlayerIds">The practice session playerIds to restore</param>
        public Task Undelete(IEnumerable<string> sessionPlayerIds)
        {
            // Empty input completes immediately without contacting the service.
            if (sessionPlayerIds.IsEmpty())
                return Task.CompletedTask;

            return _webClient.Baseball.PracticeSessionPlayers.Restore(sessionPlayerIds);
        }

        /// <summary>
        /// Gets the summaries of the sessions associated with a player
        /// </summary>
        /// <param name="playerId">The identifier of the player</param>
        /// <param name="datasource">The data source providing the sessions</param>
        /// <param name="isBaseball">Whether the player is a baseball player</param>
        /// <param name="cancellation">A token to cancel the operation</param>
        public async Task<IEnumerable<MergePlayerSessionSummary>> GetMergeSummaries(string playerId, LanvaLix.Baseball.Consolidated.Source.Datasource datasource, bool isBaseball, CancellationToken cancellation = default)
        {
            // The route is built from the shared players route, so a change there moves this
            // endpoint too.
            const string url = $"{ApiRoutes.PracticeSessionPlayers}/Merge/Summaries";

            // Keys come from nameof, so renaming a parameter renames the query field sent to the
            // service.
            var query = new Dictionary<string, object>
            {
                { nameof(playerId), playerId },
                { nameof(datasource), datasource },
                { nameof(isBaseball), isBaseball },
            };

            var response = await _webClient.Get<IEnumerable<MergePlayerSessionSummary>>(UrlHelper.AppendQuery(url, query), cancellation);
            // A missing response yields null instead of an empty sequence, so callers must check
            // for null.
            return response?.Result;
        }

        #endregion
    }
}
