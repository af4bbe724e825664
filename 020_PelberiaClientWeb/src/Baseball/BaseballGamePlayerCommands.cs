/*
 * Builds request URIs for baseball game-player endpoints and sends them through the web API
 * client, returning the typed paged or plain response. Generic read and write operations come from
 * ReadWriteCommands, which gets the same client and URI builder and uses UrlPath as the resource
 * root. The methods here add queries rooted at games, teams or players instead. Each method builds
 * a URI from the configured baseball base address, path segments, query pairs and optional
 * skip/take paging, then makes one GET, PUT or POST. No state is kept beyond the three injected
 * dependencies.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball;

public class
    BaseballGamePlayerCommands<TPlayer, TGamePlayer> : ReadWriteCommands<TGamePlayer>,
        IBaseballGamePlayersCommands<TPlayer, TGamePlayer>
    where TGamePlayer : BatballGamePlayer<TPlayer>
    where TPlayer : BatballPlayer
{
    private readonly IWebApiClient webApiClient;
    /// <summary>
    /// Supplies BaseballBaseAddress, which is read on every URI build rather than captured once at
    /// construction.
    /// </summary>
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    public BaseballGamePlayerCommands(IWebApiClient webApiClient, IWebClientSettings settings,
        IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }

    /// <summary>
    /// Recomputed on each access, so with a base address "b" the resource root is "b/gameplayers".
    /// </summary>
    protected override string UrlPath => settings.BaseballBaseAddress + "/gameplayers";

    public Task<PagedResponse<TGamePlayer>> GetByGame(string gameid, int? skip = null, int? take = null,
        CancellationToken cancellationToken = default)
    {
        // This Create overload takes a segment array plus skip and take, so the route
        // base/games/{gameid}/gameplayers and its paging are built in one call.
        return webApiClient.Get<PagedResponse<TGamePlayer>>(
            uriBuilder.Create(settings.BaseballBaseAddress, new[] { "games", gameid, "gameplayers" }, skip, take),
            cancellationToken);
    }

    public Task<PagedResponse<TGamePlayer>> GetByPersonalDetailsAndTeam(SearchGamePlayersParams searchParams,
        CancellationToken cancellationToken = default)
    {
        // All four filters are added whatever their values. The birth date goes through the
        // builder's date formatter rather than ToString, so its text form comes from the builder.
        var queryParameters = new List<KeyValuePair<string, string>>
        {
            new("firstName", searchParams.FirstName),
            new("lastName", searchParams.LastName),
            new("birthDate", uriBuilder.FormatDateAsQueryParameter(searchParams.BirthDate)),
            new("teamId", searchParams.TeamId)
        };

        var uri = uriBuilder.Create(UrlPath);
        if (queryParameters.Count > 0)
        {
            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
        }

        uri = uriBuilder.AppendQueryParameters(uri);

        return webApiClient.Get<PagedResponse<TGamePlayer>>(uri, cancellationToken);
    }

    public Task<PagedResponse<TGamePlayer>> GetLineupsByTeamInSeason(string seasonId, string teamId, bool activeOnly,
        CancellationToken cancellationToken = default)
    {
        // The route is base/games/{seasonId}/gameplayers/{teamId}. activeOnly is written with
        // bool.ToString, giving "True" or "False".
        var uri = uriBuilder.Create(settings.BaseballBaseAddress, "games", seasonId, "gameplayers", teamId);
        uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("activeOnly", activeOnly.ToString()));

        return webApiClient.Get<PagedResponse<TGamePlayer>>(uri, cancellationToken);
    }

    /// <summary>
    /// Merge summaries under gameplayers/merge/summaries; the three filters are query fields.
    /// </summary>
    public Task<Response<IEnumerable<MergePlayerGameSummary>>> GetMergeSummaries(string playerId,
        LanvaLix.Baseball.Consolidated.Source.Datasource datasource, bool isBaseball, CancellationToken cancellation = default)
    {
        // The datasource enum is sent by its name via ToString, unlike the search commands, which
        // send its integer value.
        var uri = uriBuilder.Create(UrlPath, "merge", "summaries");
        uri = uriBuilder.AppendQueryParameters(uri,
            new KeyValuePair<string, string>("playerId", playerId),
            new KeyValuePair<string, string>("datasource", datasource.ToString()),
            new KeyValuePair<string, string>("isBaseball", isBaseball.ToString()));

        return webApiClient.Get<Response<IEnumerable<MergePlayerGameSummary>>>(uri, cancellation);
    }

    public Task<PagedResponse<TPlayer>> GetBatters(string seasonId, string teamId,
        int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // Batters hang off the team route, and the season narrows them through a query field.
        // Paging parameters are appended last, after the filters.
        var uri = uriBuilder.Create(settings.BaseballBaseAddress, "teams", teamId, "batters");
        uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
        uri = uriBuilder.AppendPagingParameters(uri, skip, take);

        return webApiClient.Get<PagedResponse<TPlayer>>(uri, cancellationToken);
    }

    public Task<PagedResponse<TPlayer>> GetPitchers(string seasonId, string teamId,
        int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // Mirrors GetBatters with the "pitchers" segment: team in the path, season as a query
        // field, paging last.
        var uri = uriBuilder.Create(settings.BaseballBaseAddress, "teams", teamId, "pitchers");
        uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
        uri = uriBuilder.AppendPagingParameters(uri, skip, take);

        return webApiClient.Get<PagedResponse<TPlayer>>(uri, cancellationToken);
    }

    public Task<PagedResponse<TPlayer>> GetBattersByPitcher(string seasonId, string batterTeamId,
        string pitcherPlayerId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // Starts from the pitcher's player route and adds seasonId and batterTeamId in two
        // separate append calls before paging.
        var uri = uriBuilder.Create(settings.BaseballBaseAddress, "players", pitcherPlayerId, "related", "batters");
        uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
        uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("batterTeamId", batterTeamId));
        uri = uriBuilder.AppendPagingParameters(uri, skip, take);

        return webApiClient.Get<PagedResponse<TPlayer>>(uri, cancellationToken);
    }

    public Task<PagedResponse<TPlayer>> GetPitchersByBatter(string seasonId, string pitcherTeamId,
        string batterPlayerId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // Mirror of GetBattersByPitcher with the roles swapped: the batter's id is in the path and
        // the pitcher's team is a query field.
        var uri = uriBuilder.Create(settings.BaseballBaseAddress, "players", batterPlayerId, "related", "pitchers");
        uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
        uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("pitcherTeamId", pitcherTeamId));
        uri = uriBuilder.AppendPagingParameters(uri, skip, take);

        return webApiClient.Get<PagedResponse<TPlayer>>(uri, cancellationToken);
    }

    public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default)
    {
        // PUTs the id collection as the body to UrlPath/restore/bulk. No response is read, but
        // awaiting lets a failed request fault this method's task.
        await webApiClient.Put(uriBuilder.Create(UrlPath, "restore", "bulk"), ids, cancellationToken);
    }

    public async Task<PagedResponse<GamePlayer<Player>>> GetByPlayer(string playerId, int? skip = null, int? take = null,
        CancellationToken cancellationToken = default)
    {
        // Route base/players/{playerId}/gameplayers with paging. The response is typed as
        // PagedResponse<GamePlayer<Player>> whatever the class's type arguments are.
        return await webApiClient.Get<PagedResponse<GamePlayer<Player>>>(
            UriBuilder.Create(settings.BaseballBaseAddress, new[] { "players", playerId, "gameplayers" }, skip, take),
            cancellationToken);
    }

    public async Task<IEnumerable<TGamePlayer>> GetExternalByIds(IEnumerable<string> ids,
        CancellationToken cancellationToken = default)
    {
        // The ids go in a POST body rather than the query string, and the result is a plain
        // sequence, not a page.
        var uri = uriBuilder.Create(UrlPath, "externalbyids");

        return await webApiClient.Post<IEnumerable<string>, IEnumerable<TGamePlayer>>(uri, ids, cancellationToken);
    }
}
