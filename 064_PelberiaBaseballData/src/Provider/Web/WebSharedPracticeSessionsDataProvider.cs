/*
 * Reads, creates, updates, deletes and copies shared practice sessions through the web client's
 * shared-practice endpoints, on top of the generic web base class for SharedPracticeSession. Reads
 * hand GetAll a callback that issues one page request from the given Skip and Take. The
 * cancellation token goes to both GetAll and the request. Operations that belong to a local
 * provider throw InvalidOperationException.
 */
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Request;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebSharedPracticeSessionsDataProvider : WebDataProviderBase<SharedPracticeSession>, ISharedPracticeSessionDataProvider
{
	public WebSharedPracticeSessionsDataProvider(ISynergyClient webClient, IdFactory idFactory) :
		base(webClient, idFactory) { }

	ISharedPracticeSessionDataProvider ISharedPracticeSessionDataProvider.Local => throw new InvalidOperationException();

	public Task<IEnumerable<SharedPracticeSession>> GetSharedByMyTeam(string sportId, string myTeamId, IEnumerable<string> sharedSessionIds = null, CancellationToken cancellation = default)
		=> _webClient.GetAll<SharedPracticeSession>(async o => await _webClient.Baseball.SharedPracticeSessions.GetSharedPracticesByMyTeam(sportId, sharedSessionIds, o.Skip, o.Take, cancellation), cancellation: cancellation);

	public Task<IEnumerable<SharedPracticeSession>> GetSharedToMe(string sportId, string myTeamId, string leagueId = null, string seasonId = null,
		IEnumerable<string> teamIds = null, string playerId = null, CancellationToken cancellation = default)
	{
		// Each page gets a new request carrying the sport, league, season, team and player filters
		// with that page's Skip, Take and token. Null filters are sent unchanged.
		return _webClient.GetAll<SharedPracticeSession>(async o => {
			var request = new GetSharedPracticesToMeRequest {
				SportId = sportId,
				LeagueId = leagueId,
				SeasonId = seasonId,
				TeamIds = teamIds,
				PlayerId = playerId,
				Skip = o.Skip,
				Take = o.Take,
				CancellationToken = cancellation,
			};
			return await _webClient.Baseball.SharedPracticeSessions.GetSharedPracticesToMe(request);
		}, cancellation: cancellation);
	}

	/// <summary>
	/// The base-class signature forwards here with syncToOffline false.
	/// </summary>
	public override Task<IEnumerable<SharedPracticeSession>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
		=> GetById(ids, false, cancellation);

	/// <summary>
	/// An empty id list yields a finished empty result without contacting the server.
	/// </summary>
	public Task<IEnumerable<SharedPracticeSession>> GetById(IEnumerable<string> sharedSessionIds, bool syncToOffline = false, CancellationToken cancellation = default)
		=> sharedSessionIds.IsEmpty()
			? Task.FromResult(Enumerable.Empty<SharedPracticeSession>())
			: _webClient.GetAll<SharedPracticeSession>(async o => await _webClient.Baseball.SharedPracticeSessions.Get(sharedSessionIds, o.Skip, o.Take, cancellation), cancellation: cancellation);

	/// <summary>
	/// The base class's insert and update hooks map directly to the bulk Create and Update calls.
	/// </summary>
	protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<SharedPracticeSession> sharedPracticeSessions)
		=> _webClient.Baseball.SharedPracticeSessions.Create(sharedPracticeSessions);

	protected override Task<Response> UpdateCore(IEnumerable<SharedPracticeSession> sharedPracticeSessions) => _webClient.Baseball.SharedPracticeSessions.Update(sharedPracticeSessions);

	/// <summary>
	/// One Delete request is started per id, all at once. The combined task faults if any delete
	/// fails and completes immediately for an empty list.
	/// </summary>
	public Task DeleteById(IEnumerable<string> sharedPracticeSessionIds) =>
		Task.WhenAll(sharedPracticeSessionIds.Select(sharedPracticeSessionId => _webClient.Baseball.SharedPracticeSessions.Delete(sharedPracticeSessionId)));

	Task ISharedPracticeSessionDataProvider.DeleteSharedByMyTeam(string myTeamId, string sharedSessionId) => throw new InvalidOperationException();

	public Task Copy(string sharedSessionId)
	{
		return _webClient.Baseball.SharedPracticeSessions.CopySharedPracticeSession(sharedSessionId);
	}

	/// <summary>
	/// Copy sends a single session, while this bulk variant returns a string from the client.
	/// GetCopySharedPracticeSessionsRequest fetches a copy request entity by its id.
	/// </summary>
	public Task<string> CopyPracticeSessions(IEnumerable<string> sharedSessionIds, CancellationToken cancellation = default)
	{
		return _webClient.Baseball.SharedPracticeSessions.BulkCopySharedPracticeSessions(sharedSessionIds, cancellation);
	}

	public Task<CopySharedPracticeSessionsRequestEntity> GetCopySharedPracticeSessionsRequest(string requestId, CancellationToken cancellation = default)
	{
		return _webClient.Baseball.SharedPracticeSessions.GetCopySharedPracticeSessionsRequest(requestId, cancellation);
	}
}
