/*
 * Builds GET requests for player and team search suggestions under the baseball base address's
 * "/search" route. Unlike the other command classes, it inherits no read/write operations, so
 * these two queries are all it offers. Each call turns its filters into query pairs, appends a
 * result limit, and returns the typed paged response from the web API client.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball;

public class BaseballSearchCommands : IBaseballSearchCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    /// <summary>
    /// Private and recomputed on each call, so a changed base address applies to the next request.
    /// </summary>
    private string UrlPath => settings.BaseballBaseAddress + "/search";

    public BaseballSearchCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }

    public Task<PagedResponse<PlayerSearchResult>> SuggestPlayers(string sportId, SuggestPlayerType playerType,
        Datasource dataSource, string leagueId, string seasonId, string teamId, string text,
        int? take = null, CancellationToken cancellationToken = default)
    {
        // Every filter is added whatever its value. playerType is sent by its enum name, while the
        // datasource is cast to int and sent as its number.
        var queryParameters = new List<KeyValuePair<string, string>>
        {
            new("sportId", sportId),
            new("playerType", playerType.ToString()),
            new("datasource", ((int)dataSource).ToString()),
            new("leagueId", leagueId),
            new("seasonId", seasonId),
            new("teamId", teamId),
            new("text", text)
        };

        var uri = uriBuilder.Create(UrlPath, "players");
        uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
        // Skip is always null here, so suggestions start from the first match and only take limits
        // how many come back.
        uri = uriBuilder.AppendPagingParameters(uri, null, take);

        return webApiClient.Get<PagedResponse<PlayerSearchResult>>(uri, cancellationToken);
    }

    public Task<PagedResponse<TeamSearchResult>> SuggestTeams(string sportId, SuggestPlayerType playerType,
        Datasource dataSource, string leagueId, string seasonId, string text, int? take = null,
        CancellationToken cancellationToken = default)
    {
        // Same filters as SuggestPlayers minus teamId. A SuggestPlayerType is still sent for team
        // suggestions.
        var queryParameters = new List<KeyValuePair<string, string>>
        {
            new("sportId", sportId),
            new("playerType", playerType.ToString()),
            new("datasource", ((int)dataSource).ToString()),
            new("leagueId", leagueId),
            new("seasonId", seasonId),
            new("text", text)
        };

        var uri = uriBuilder.Create(UrlPath, "teams");
        uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
        uri = uriBuilder.AppendPagingParameters(uri, null, take);

        return webApiClient.Get<PagedResponse<TeamSearchResult>>(uri, cancellationToken);
    }
}
