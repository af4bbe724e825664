/*
 * Serves baseball teams straight from the web service through ISynergyClient, with no local store
 * behind it: asking it for its Local counterpart or for the offline-session check throws, and its
 * Web counterpart is the provider itself. Most reads hand a single-page request to
 * _webClient.GetAll, which calls the lambda with the paging offset in o.Skip. GetByDivision
 * instead pages by hand using the TotalRecords count the service returns. Writes run through the
 * InsertCore and UpdateCore overrides of WebDataProviderBase, alongside direct delete and
 * external-id update calls.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebTeamsDataProvider(ISynergyClient webClient, IdFactory idFactory)
    : WebDataProviderBase<Team>(webClient, idFactory), ITeamDataProvider
{
    /// <summary>
    /// Search returns an empty result without calling the service when the term is shorter than
    /// this: "ab" (2 characters) yields nothing, while "abc" is sent.
    /// </summary>
    private const int MinSearchLength = 3;

    #region Common
    /// <summary>
    /// This provider has no local counterpart, so asking for one throws InvalidOperationException
    /// instead of returning null.
    /// </summary>
    ITeamDataProvider ITeamDataProvider.Local => throw new InvalidOperationException();

    ITeamDataProvider ITeamDataProvider.Web => this;
    #endregion

    /// <summary>
    /// GetAll drives the paging and feeds each page offset in through o.Skip, so the caller
    /// receives every team of the sport and season at once.
    /// </summary>
    public Task<IEnumerable<Team>> GetBySeason(string sportId, string seasonId, bool syncToOffline, CancellationToken cancellation = default)
    {
        return _webClient.GetAll<Team>(o =>
                _webClient.Sport.Teams.GetBySport(sportId, seasonId, null, o.Skip, null, cancellation),
            null, null, cancellation
        );
    }

    /// <summary>
    /// Pages the same way as GetBySeason, but against the user-scoped endpoint.
    /// </summary>
    public Task<IEnumerable<Team>> GetScopedBySeason(string sportId, string seasonId, CancellationToken cancellation = default)
    {
        return _webClient.GetAll<Team>(o =>
            _webClient.Sport.Teams.GetBySportUserScoped(sportId, seasonId, o.Skip, null, cancellation),
            null, null, cancellation
        );
    }

    public Task<IEnumerable<Team>> Search(string sportId, string searchTerm, string? leagueId = null, CancellationToken cancellation = default)
    {
        // The null test comes first so that a null term returns the empty result instead of
        // throwing on Length.
        if (searchTerm == null || searchTerm.Length < MinSearchLength)
            return Task.FromResult(Enumerable.Empty<Team>());

        var searchParams = new SearchTeamsByMultipleParams
        {
            SportId = sportId,
            TeamName = searchTerm
        };

        // The league filter is set only when leagueId has content, so a null or empty leagueId
        // searches across all leagues of the sport.
        if (!string.IsNullOrEmpty(leagueId))
        {
            searchParams.LeagueIds = [leagueId];
        }

        return _webClient.GetAll<Team>(o =>
            _webClient.Sport.Teams.SearchByMultipleParams(searchParams, o.Skip, null, cancellation)
        );
    }

    public async Task<Dictionary<string, IEnumerable<Team>>> GetByExternalIds(ExternalSourceType type, IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        var result = await _webClient.Sport.Teams.GetByExternalIds(type, ids, cancellation);

        // ToDictionary builds a new Dictionary with the same keys and values, which gives callers
        // the concrete Dictionary type this method promises.
        return result.ToDictionary(r => r.Key, r => r.Value);
    }

    /// <summary>
    /// The base-class overload forwards here with syncToOffline set to false.
    /// </summary>
    public override Task<IEnumerable<Team>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default) => GetById(ids, false, cancellation);

    public Task<IEnumerable<Team>> GetById(IEnumerable<string> teamIds, bool syncToOffline = false, CancellationToken cancellation = default)
    {
        // When IsEmpty reports no ids, this returns an empty result without sending a request.
        if (teamIds.IsEmpty())
            return Task.FromResult(Enumerable.Empty<Team>());

        // Unlike the other reads in this class, this request also passes o.Take as the page size.
        return _webClient.GetAll<Team>(o =>
            _webClient.Sport.Teams.Get(teamIds, o.Skip, o.Take, cancellation)
        );
    }

    /// <summary>
    /// Pages GetBySport for the sport with a null season and true as the third argument, where
    /// GetBySeason passes null.
    /// </summary>
    public Task<IEnumerable<Team>> GetByOwnerTeam(string sportId, string ownerTeamId, CancellationToken cancellation = default)
    {
        return _webClient.GetAll<Team>(o =>
            _webClient.Sport.Teams.GetBySport(
                    sportId,
                    null,
                    true,
                    o.Skip,
                    cancellationToken: cancellation)
        );
    }

    public Task<IEnumerable<Team>> GetByLeague(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
    {
        if (leagueIds.IsEmpty())
            return Task.FromResult(Enumerable.Empty<Team>());

        return _webClient.GetAll<Team>(o =>
            _webClient.Sport.Teams.GetByLeagues(leagueIds, o.Skip, cancellationToken: cancellation)
        );
    }

    public async Task<IEnumerable<Team>> GetByDivision(string divisionId, CancellationToken cancellation = default)
    {
        // Requests the next page after the teams read so far until TotalRecords is reached (or a
        // page comes back empty), so all pages end up in one list in service order.
        var result = new List<Team>();
        // The first request carries no offset, so it reads the first page.
        var lastResult = await _webClient.Sport.Teams.GetByDivision(divisionId, cancellationToken: cancellation);
        result.AddRange(lastResult.Result);

        // An empty or null page stops the loop even if TotalRecords has not been reached, so the
        // loop cannot run forever. Example: TotalRecords 120 with pages of 50 reads at offsets 0,
        // 50 and 100, and then stops at 120.
        while (lastResult.Result?.Count > 0 && result.Count < lastResult.TotalRecords)
        {
            // The number of teams collected so far becomes the offset of the next page.
            lastResult = await _webClient.Sport.Teams.GetByDivision(divisionId, result.Count, cancellationToken: cancellation);
            result.AddRange(lastResult.Result);
        }

        return result;
    }

    public async Task<IEnumerable<LanvaLix.Baseball.TeamSearchResult>> Suggest(string sportId,
        SuggestPlayerType playerType, Datasource dataSource, string leagueId, string? seasonId,
        string searchText, int take, CancellationToken cancellation = default)
    {
        // One request with no paging; take bounds the number of suggestions, and the response's
        // Result is returned as it is.
        var response = await _webClient.Baseball.Search.SuggestTeams(sportId, playerType, dataSource, leagueId, seasonId, searchText, take, cancellation);

        return response.Result;
    }

    #region StronglyTypedMethods
    #region Create/Update
    protected override async Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<Team> teams)
    {
        // ToArray starts one Create request per team right away, so all of them run at the same
        // time.
        var tasks = teams.Select(team => _webClient.Sport.Teams.Create(team)).ToArray();

        // If any Create call fails, awaiting WhenAll rethrows and no Response is built.
        await Task.WhenAll(tasks);

        return new Response<IEnumerable<string>>
        {
            Result = tasks.Select(task => task.Result.Result).ToList(),
            Errors = []
        };
    }

    /// <summary>
    /// All teams go to the service in a single batch update.
    /// </summary>
    protected override Task<Response> UpdateCore(IEnumerable<Team> teams) => _webClient.Sport.Teams.Update(teams);
    #endregion

    /// <summary>
    /// Sends one delete request per id at the same time and completes when all of them have
    /// finished.
    /// </summary>
    public Task DeleteById(IEnumerable<string> teamIds) => Task.WhenAll(teamIds.Select(teamId => _webClient.Sport.Teams.Delete(teamId)));
    #endregion

    #region StronglyTypedOfflineMethods
    bool ITeamDataProvider.IsCreatedOfflineInSameSession(string teamId) => throw new InvalidOperationException();
    #endregion

    public Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, List<ExternalSourceId>> teamsToUpdate, CancellationToken cancellation = default)
    {
        // Each List is exposed as an IEnumerable to match the web request's shape; the team-id
        // keys are unchanged.
        var teamsToUpdateWebRequest = teamsToUpdate.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.AsEnumerable());

        return _webClient.Baseball.Teams.UpdateExternalIds(type, teamsToUpdateWebRequest, cancellation);
    }
}
