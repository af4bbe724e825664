/*
 * Reads, creates, updates, deletes and copies shared games through the web client's shared-game
 * endpoints, on top of the generic web base class for SharedGame. Reads go through GetAll with a
 * callback that issues one page request from the given Skip and Take. The cancellation token goes
 * both to GetAll and to each request. Operations that belong to a local provider throw
 * InvalidOperationException.
 */
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Request;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebSharedGamesDataProvider : WebDataProviderBase<SharedGame>, ISharedGameDataProvider
{
	public WebSharedGamesDataProvider(ISynergyClient webClient, IdFactory idFactory) :
		base(webClient, idFactory) { }

	ISharedGameDataProvider ISharedGameDataProvider.Local => throw new InvalidOperationException();

	public Task<IEnumerable<SharedGame>> GetSharedByMyTeam(string sportId, string myTeamId, IEnumerable<string> sharedGameIds = null, CancellationToken cancellation = default)
		=> _webClient.GetAll<SharedGame>(async o => await _webClient.Baseball.SharedGames.GetSharedGamesByMyTeam(sportId, sharedGameIds, o.Skip, o.Take, cancellation), cancellation: cancellation);

	public Task<IEnumerable<SharedGame>> GetSharedToMe(string sportId, string myTeamId, string leagueId = null, string seasonId = null,
		IEnumerable<string> teamIds = null, string competitionId = null, CancellationToken cancellation = default)
	{
		// A fresh request object is built for each page, so only Skip and Take change between
		// calls. Null filters are sent as they are.
		return _webClient.GetAll<SharedGame>(async o => {
			var request = new GetSharedGamesToMeRequest {
				SportId = sportId,
				LeagueId = leagueId,
				SeasonId = seasonId,
				TeamIds = teamIds,
				CompetitionId = competitionId,
				Skip = o.Skip,
				Take = o.Take,
				CancellationToken = cancellation,
			};
			return await _webClient.Baseball.SharedGames.GetSharedGamesToMe(request);
		}, cancellation: cancellation);
	}

	/// <summary>
	/// The base-class signature forwards here with syncToOffline false.
	/// </summary>
	public override Task<IEnumerable<SharedGame>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default) =>
			GetById(ids, false, cancellation);

	/// <summary>
	/// An empty id list yields a finished empty result without a web call.
	/// </summary>
	public Task<IEnumerable<SharedGame>> GetById(IEnumerable<string> sharedGameIds, bool syncToOffline = false, CancellationToken cancellation = default)
		=> sharedGameIds.IsEmpty()
			? Task.FromResult(Enumerable.Empty<SharedGame>())
			: _webClient.GetAll<SharedGame>(async o => await _webClient.Baseball.SharedGames.Get(sharedGameIds, o.Skip, o.Take, cancellation), cancellation: cancellation);

	/// <summary>
	/// InsertCore and UpdateCore override the base class's hooks and map straight to the bulk
	/// Create and Update calls.
	/// </summary>
	protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<SharedGame> sharedGames)
		=> _webClient.Baseball.SharedGames.Create(sharedGames);

	protected override Task<Response> UpdateCore(IEnumerable<SharedGame> sharedGames) => _webClient.Baseball.SharedGames.Update(sharedGames);

	/// <summary>
	/// Starts one Delete request per id at once. The returned task completes when all of them
	/// finish and faults if any fails; an empty list completes at once.
	/// </summary>
	public Task DeleteById(IEnumerable<string> sharedGameIds) => Task.WhenAll(sharedGameIds.Select(sharedGameId => _webClient.Baseball.SharedGames.Delete(sharedGameId)));

	Task ISharedGameDataProvider.DeleteSharedByMyTeam(string myTeamId, string sharedGameId) => throw new InvalidOperationException();

	public Task Copy(string sharedId)
	{
		return _webClient.Baseball.SharedGames.CopyGame(sharedId);
	}

	public Task<string> CopyGames(IEnumerable<string> sharedGameIds, CancellationToken cancellation = default)
	{
		return _webClient.Baseball.SharedGames.BulkCopySharedGames(sharedGameIds, cancellation);
	}

	public Task<CopySharedGamesRequestEntity> GetCopySharedGamesRequest(string requestId, CancellationToken cancellation = default)
	{
		return _webClient.Baseball.SharedGames.GetCopySharedGamesRequest(requestId, cancellation);
	}
}
