using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Newtonsoft.Json;

using Model = LanvaLix.Sport;

namespace Pelberia.Client.Web.Baseball
{
    /// <summary>
    /// Commands for baseball team rosters.
    /// </summary>
    /// <typeparam name="TEntity">Player type.</typeparam>
    /// <typeparam name="TTeamRoster">Team roster type.</typeparam>
    public class BaseballTeamRostersCommands<TEntity, TTeamRoster>
        : ReadOnlyCommands<TTeamRoster>, IBaseballTeamRostersCommands<TEntity, TTeamRoster>
        where TEntity : Model.BatballPlayer
        where TTeamRoster : Model.BatballTeamRoster<TEntity>
    {
        /// <summary>
        /// The base class is given the same client and URI builder, but this class keeps its own
        /// references for the endpoints it builds itself.
        /// </summary>
        private readonly Transport.IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly Transport.IUriBuilder uriBuilder;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="webApiClient">Web API client.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="uriBuilder">URI builder.</param>
        public BaseballTeamRostersCommands(
            Transport.IWebApiClient webApiClient,
            IWebClientSettings settings,
            Transport.IUriBuilder uriBuilder)
                : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Api base url path.
        /// </summary>
        protected override string UrlPath => settings.BaseballBaseAddress + "/teamrosters";

        /// <summary>
        /// Gets teamrosters by teamId and for the given time period.
        /// </summary>
        /// <param name="teamId">Team's unique identifier.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Entities.</returns>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> GetByTeamAndTimePeriod(string teamId, DateTime startDate, DateTime? endDate = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This path is built from the baseball base address, not from UrlPath, so it lives
            // under "teams/{teamId}/roster" rather than under "teamrosters".
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "teams", teamId, "roster" });

            // startDate is required and always sent. It uses the date-only format, unlike the
            // last-updated queries, which send date and time.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("startDate", uriBuilder.FormatDateAsQueryParameter(startDate)));

            // Without an end date the query is open-ended from startDate.
            if (endDate.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("endDate", uriBuilder.FormatDateAsQueryParameter(endDate.Value)));

            // A null skip or take is left to AppendPagingParameters, so the server's own paging
            // defaults apply.
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<LanvaLix.PagedResponse<TTeamRoster>>(uri, cancellationToken);
        }

        /// <summary>
        /// Gets team rosters last updated.
        /// </summary>
        /// <param name="sportId">Sport ID.</param>
        /// <param name="lastUpdated">Last update date.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="includeDeleted">Flag indicating whether or not to include deleted documents.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Paged response with results.</returns>
        public async Task<LanvaLix.PagedResponse<TTeamRoster>> GetByLastUpdated(
            string sportId,
            DateTime? lastUpdated = null,
            DateTime? startDate = null,
            bool? includeDeleted = true,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // "teamrosters" is written out here instead of using UrlPath, so these three
            // last-updated endpoints keep this path even if UrlPath changes.
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, "teamrosters", "lastupdated");

            // sportId is always appended, even when it is null or empty.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("sportId", sportId));

            // includeDeleted defaults to true, so it is sent unless the caller passes null
            // explicitly. bool.ToString gives "True" or "False", capitalised.
            if (includeDeleted.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("includeDeleted", includeDeleted.ToString()));

            // lastUpdated and startDate use the date-and-time format, so the time of day matters
            // for change tracking here.
            if (lastUpdated.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("lastUpdated", uriBuilder.FormatDateTimeAsQueryParameter(lastUpdated.Value)));

            if (startDate.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("startDate", uriBuilder.FormatDateTimeAsQueryParameter(startDate.Value)));

            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return await webApiClient.Get<LanvaLix.PagedResponse<TTeamRoster>>(uri, cancellationToken);
        }

        /// <summary>
        /// Gets team rosters last updated count.
        /// </summary>
        /// <param name="sportId">Sport ID.</param>
        /// <param name="lastUpdated">Last update date.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="includeDeleted">Flag indicating whether or not to include deleted documents.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Records count</returns>
        public async Task<long> GetByLastUpdatedCount(
            string sportId,
            DateTime? lastUpdated = null,
            DateTime? startDate = null,
            bool? includeDeleted = true,
            CancellationToken cancellationToken = default)
        {
            // This is the count for the same filters as GetByLastUpdated. It takes no paging, and
            // the server returns a bare long, not a paged response.
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, "teamrosters", "lastupdatedcount");

            // The filters must match GetByLastUpdated, or the count will not agree with the paged
            // results.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("sportId", sportId));

            if (includeDeleted.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("includeDeleted", includeDeleted.ToString()));

            if (lastUpdated.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("lastUpdated", uriBuilder.FormatDateTimeAsQueryParameter(lastUpdated.Value)));

            if (startDate.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("startDate", uriBuilder.FormatDateTimeAsQueryParameter(startDate.Value)));

            return await webApiClient.Get<long>(uri, cancellationToken);
        }

        /// <summary>
        /// Gets team rosters last updated.
        /// </summary>
        /// <param name="sportId">Sport ID.</param>
        /// <param name="lastUpdated">Last update date.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="includeDeleted">Flag indicating whether or not to include deleted documents.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of results.</returns>
        public async Task<List<TTeamRoster>> GetByLastUpdatedResults(
            string sportId,
            DateTime? lastUpdated = null,
            DateTime? startDate = null,
            bool? includeDeleted = true,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // This returns a plain list with no paging envelope, so the caller cannot read a total
            // from it. Use GetByLastUpdatedCount for that.
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, "teamrosters", "lastupdatedresults");

            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("sportId", sportId));

            // The parameters are appended in a different order than in GetByLastUpdated. Only
            // their names and values are read as query parameters.
            if (startDate.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("startDate", uriBuilder.FormatDateTimeAsQueryParameter(startDate.Value)));

            if (lastUpdated.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("lastUpdated", uriBuilder.FormatDateTimeAsQueryParameter(lastUpdated.Value)));

            if (includeDeleted.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("includeDeleted", includeDeleted.ToString()));

            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return await webApiClient.Get<List<TTeamRoster>>(uri, cancellationToken);
        }

        /// <summary>
        /// Searches teamrosters by specifying partial string that may match the beginning of name.
        /// </summary>
        /// <param name="prefix">Prefix.</param>
        /// <param name="date">Active date.</param>
        /// <param name="sportId">Sport ID.</param>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Entities.</returns>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> SearchByPrefix(
            string prefix,
            DateTime? date = null,
            string sportId = null,
            LanvaLix.Source? source = null,
            Model.AtbatRole? role = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // This search sits under UrlPath, so it follows any change to the team rosters base
            // path.
            Uri uri = uriBuilder.Create(UrlPath, "search");

            // Source and role are appended only when set. The overload without them passes null
            // for both, so neither is sent.
            uri = AppendSourceRoleParameters(uri, source, role);

            // The prefix is escaped with Uri.EscapeDataString before it is appended. A null prefix
            // makes EscapeDataString throw ArgumentNullException before any request is made.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("prefix", Uri.EscapeDataString(prefix)));

            // The active date uses the date-only format.
            if (date.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("date", uriBuilder.FormatDateAsQueryParameter(date.Value)));

            // The key is lowercased to "sportid", unlike the "sportId" key used by the
            // last-updated endpoints. A null or empty sportId is left out entirely.
            if (!string.IsNullOrEmpty(sportId))
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("sportId".ToLower(), sportId));

            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<LanvaLix.PagedResponse<TTeamRoster>>(uri, cancellationToken);
        }

        /// <summary>
        /// The prefix search with its sort keys, each sent as an "orderby" query value in order.
        /// </summary>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> SearchByPrefix(string prefix, string sportId, DateTime? date,
            IEnumerable<SortOrder> sortOrders, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            Uri uri = uriBuilder.Create(UrlPath, "search");
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("prefix", Uri.EscapeDataString(prefix)));
            if (date.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("date", uriBuilder.FormatDateAsQueryParameter(date.Value)));
            if (!string.IsNullOrEmpty(sportId))
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("sportid", sportId));
            uri = uriBuilder.AppendQueryParameters(uri, sortOrders.Select(o => new KeyValuePair<string, string>("orderby", o.By)));
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<LanvaLix.PagedResponse<TTeamRoster>>(uri, cancellationToken);
        }

        /// <summary>
        /// Searches teamrosters and players by specifying partial string that may match the beginning of name.
        /// </summary>
        /// <param name="sportId">Sport ID.</param>
        /// <param name="prefix">Prefix.</param>
        /// <param name="date">Active date.</param>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <param name="skipRosters">Number of records to skip.</param>
        /// <param name="takeRosters">Number of records to retrieve.</param>
        /// <param name="skipPlayers">Number of records to skip.</param>
        /// <param name="takePlayers">Number of records to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Entities.</returns>
        public Task<LanvaLix.Response<Model.TeamRosterAndPlayerSearchResult<TEntity,TTeamRoster>>> SearchRostersAndPlayersByPrefix(
            string sportId,
            string prefix,
            DateTime? date = null,
            LanvaLix.Source? source = null,
            Model.AtbatRole? role = null,
            int? skipRosters = null,
            int? takeRosters = null,
            int? skipPlayers = null,
            int? takePlayers = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // This one request returns rosters and players together, each paged on its own.
            Uri uri = uriBuilder.Create(UrlPath, "searchrostersandplayers");

            // Source and role go before the other parameters, as in SearchByPrefix.
            uri = AppendSourceRoleParameters(uri, source, role);
            // A null prefix throws here, as in SearchByPrefix.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("prefix", Uri.EscapeDataString(prefix)));

            if (date.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("date", uriBuilder.FormatDateAsQueryParameter(date.Value)));

            // Unlike SearchByPrefix, sportId is appended here even when it is null or empty.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("sportId".ToLower(), sportId));

            // The four paging values use their own lowercased keys, such as "skiprosters", instead
            // of AppendPagingParameters. Each one is sent only when it has a value.
            if (skipRosters.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("skipRosters".ToLower(), skipRosters.ToString()));

            if (takeRosters.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("takeRosters".ToLower(), takeRosters.ToString()));

            if (skipPlayers.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("skipPlayers".ToLower(), skipPlayers.ToString()));

            if (takePlayers.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("takePlayers".ToLower(), takePlayers.ToString()));

            return webApiClient.Get<LanvaLix.Response<Model.TeamRosterAndPlayerSearchResult<TEntity,TTeamRoster>>>(uri, cancellationToken);
        }

        /// <summary>
        /// Searches teamrosters by prefix without source and role.
        /// </summary>
        /// <param name="prefix">Prefix.</param>
        /// <param name="date">Active date.</param>
        /// <param name="sportId">Sport ID.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Entities.</returns>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> SearchByPrefix(
            string prefix,
            DateTime? date = null,
            string sportId = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
            => SearchByPrefix(prefix, date, sportId, null, null, skip, take, cancellationToken);

        /// <summary>
        /// Gets team rosters by player using start and end date to filter by team/year.
        /// </summary>
        /// <param name="playerIds">Player ids.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <param name="includeIgnoredLeagues">Include ignored leagues.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to retrieve.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Entities.</returns>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> GetByPlayers(
            IEnumerable<string> playerIds,
            DateTime? startDate = null,
            DateTime? endDate = null,
            LanvaLix.Source? source = null,
            Model.AtbatRole? role = null,
            bool includeIgnoredLeagues = false,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The player ids go in the POST body, not the URL, so a long id list does not lengthen
            // the query string.
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, "players", "roster", "bulk", "get");
                        
            // Only the dates are optional. includeIgnoredLeagues is always sent, as "True" or
            // "False".
            uri = AppendSourceRoleParameters(uri, source, role);
            if (startDate.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("startDate", uriBuilder.FormatDateAsQueryParameter(startDate.Value)));

            if (endDate.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("endDate", uriBuilder.FormatDateAsQueryParameter(endDate.Value)));

            // The shorter overload always passes false, so callers of it never get ignored
            // leagues.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("includeIgnoredLeagues", includeIgnoredLeagues.ToString()));

            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            // The ids are sent in the body as given. An empty list is still posted.
            return webApiClient.Post<IEnumerable<string>, LanvaLix.PagedResponse<TTeamRoster>>(uri, playerIds, cancellationToken);
        }

        /// <summary>
        /// This overload passes null source and role and false for includeIgnoredLeagues.
        /// </summary>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> GetByPlayers(
            IEnumerable<string> playerIds,
            DateTime? startDate = null,
            DateTime? endDate = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
            => GetByPlayers(playerIds, startDate, endDate, null, null, false, skip, take, cancellationToken);

        /// <summary>
        /// Gets team roster leagues.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Team roster leagues.</returns>
        public Task<List<Model.League>> GetLeagues(
            LanvaLix.Source? source = null,
            Model.AtbatRole? role = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The leagues list is not paged. The whole list comes back in one response.
            Uri uri = uriBuilder.Create(UrlPath, "leagues");

            uri = AppendSourceRoleParameters(uri, source, role);

            return webApiClient.Get<List<Model.League>>(uri, cancellationToken);
        }

        /// <summary>
        /// Gets team roster leagues.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Team roster leagues.</returns>
        public Task<List<Model.League>> GetLeagues(
            CancellationToken cancellationToken = default(CancellationToken))
            => GetLeagues(null, null, cancellationToken);

        /// <summary>
        /// Gets years by leagues.
        /// </summary>
        /// <param name="leaguesIds">Leagues ids.</param>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Years.</returns>
        public Task<List<int>> GetYearsByLeagues(
            IEnumerable<string> leaguesIds,
            LanvaLix.Source? source = null,
            Model.AtbatRole? role=null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The league ids go in the POST body. Source and role are the only query parameters.
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, "leagues", "roster", "years", "bulk", "get");
            uri = AppendSourceRoleParameters(uri, source, role);
            // The server returns the years as plain integers.
            return webApiClient.Post<IEnumerable<string>, System.Collections.Generic.List<int>>(uri, leaguesIds, cancellationToken);
        }
        /// <summary>
        /// Gets years by leagues.
        /// </summary>
        /// <param name="leaguesIds">Leagues ids.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Years.</returns>
        public Task<List<int>> GetYearsByLeagues(IEnumerable<string> leaguesIds, CancellationToken cancellationToken = default(CancellationToken))
            => GetYearsByLeagues(leaguesIds, null, null, cancellationToken);
        /// <summary>
        /// Gets teams by leagues and years.
        /// </summary>
        /// <param name="leaguesIds">Leagues ids.</param>
        /// <param name="years">Years.</param>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Teams.</returns>
        public Task<List<Model.Team>> GetTeamsByLeaguesAndYears(
            IEnumerable<string> leaguesIds,
            IEnumerable<int> years,
            LanvaLix.Source? source = null,
            Model.AtbatRole? role = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The league ids go in the body, and the years go in the query string.
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, "leagues", "roster", "teams", "bulk", "get");

            uri = AppendSourceRoleParameters(uri, source, role);
            // The years are joined with commas, so {2019, 2020} becomes "2019,2020". An empty
            // sequence sends an empty value, and a null one makes string.Join throw
            // ArgumentNullException.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("years", string.Join(",", years)));            

            // The team list is not paged.
            return webApiClient.Post<IEnumerable<string>, System.Collections.Generic.List<Model.Team>>(uri, leaguesIds, cancellationToken);
        }
        /// <summary>
        /// Gets teams by leagues and years
        /// </summary>
        /// <param name="leaguesIds">Leagues ids.</param>
        /// <param name="years">Years.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Teams.</returns>
        public Task<List<Model.Team>> GetTeamsByLeaguesAndYears(IEnumerable<string> leaguesIds, IEnumerable<int> years, CancellationToken cancellationToken = default(CancellationToken))
            => GetTeamsByLeaguesAndYears(leaguesIds, years, null, null, cancellationToken);
        /// <summary>
        /// Gets team rosters by teams and years.
        /// </summary>
        /// <param name="teamsIds">Teams ids.</param>
        /// <param name="years">Years.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to take.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <returns>Team rosters.</returns>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> GetByTeamsAndYears(
            IEnumerable<string> teamsIds,
            IEnumerable<int> years,
            LanvaLix.Source? source = null,
            Model.AtbatRole? role = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The team ids go in the POST body. The years use the same comma-joined form as
            // GetTeamsByLeaguesAndYears.
            Uri uri = uriBuilder.Create(settings.BaseballBaseAddress, "teams", "roster", "bulk", "get");

            uri = AppendSourceRoleParameters(uri, source, role);
            // A null years sequence throws here before any request is made.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("years",  string.Join(",", years)));
            
            // Paging goes in the query string after years, unlike the leagues-and-years call,
            // which has no paging.
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Post<IEnumerable<string>, LanvaLix.PagedResponse<TTeamRoster>>(uri, teamsIds, cancellationToken);
        }

        /// <summary>
        /// Gets team rosters by teams and years.
        /// </summary>
        /// <param name="teamsIds">Teams ids.</param>
        /// <param name="years">Years.</param>
        /// <param name="skip">Number of records to skip.</param>
        /// <param name="take">Number of records to take.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Team rosters.</returns>
        public Task<LanvaLix.PagedResponse<TTeamRoster>> GetByTeamsAndYears(
            IEnumerable<string> teamsIds,
            IEnumerable<int> years,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
            => GetByTeamsAndYears(teamsIds, years, null, null, skip, take, cancellationToken);

        /// <summary>
        /// Inserts a temporary team roster.
        /// </summary>
        /// <param name="item">Team roster.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Response with the roster id.</returns>
        public async Task<LanvaLix.Response<string>> CreateTemp(TTeamRoster item, CancellationToken cancellationToken = default)
        {
            // Create and update share the same UrlPath URL and differ only by verb, POST here. The
            // new roster id comes back in the response.
            var uri = uriBuilder.Create(UrlPath);
            return await webApiClient.Post<TTeamRoster, LanvaLix.Response<string>>(uri, item, cancellationToken);
        }
        /// <summary>
        /// Updates a temporary team roster.
        /// </summary>
        /// <param name="item">Team roster.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Response.</returns>
        public async Task<LanvaLix.Response> UpdateTemp(TTeamRoster item, CancellationToken cancellationToken = default)
        {
            // The PUT URL has no id segment, so the server must find the roster from the body. The
            // item must carry its id.
            var uri = uriBuilder.Create(UrlPath);
            return await webApiClient.Put<TTeamRoster, LanvaLix.Response>(uri, item, cancellationToken);
        }
        /// <summary>
        /// Deletes team roster in a db.
        /// </summary>
        /// <param name="id">Roster id.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task DeleteTemp(string id, CancellationToken cancellationToken = default)
        {
            // The id is the last path segment. A null or empty id would leave the URL pointing at
            // the collection itself.
            var uri = uriBuilder.Create(UrlPath, id);
            await webApiClient.Delete(uri, cancellationToken);
        }
        /// <summary>
        /// This posts the players, the team and the date range in one request body. It returns the
        /// subset of player ids that the server reports as taking part in events for that team in
        /// the range.
        /// </summary>
        public Task<List<string>> GetActivePlayersIds(
            List<string> playerIds, string teamId, DateTime startDate, DateTime endDate,
            CancellationToken cancellationToken = default)
        {
            // The endpoint is under UrlPath, so it moves with the team rosters base path.
            Uri uri = uriBuilder.Create(UrlPath, "checkplayerseventparticipation");
            LanvaLix.Baseball.Request.CheckPlayersEventParticipationRequest requestBody = new LanvaLix.Baseball.Request.CheckPlayersEventParticipationRequest
            {
                PlayerIds = playerIds,
                TeamId = teamId,
                StartDate = startDate,
                EndDate = endDate,
            };
            // The dates go in the body as DateTime values, so the query-parameter date formatting
            // is not used here.
            return webApiClient.Post<LanvaLix.Baseball.Request.CheckPlayersEventParticipationRequest, List<string>>(uri, requestBody, cancellationToken);
        }

        /// <summary>
        /// Appends the provided URI with checking role and source values.
        /// </summary>
        /// <param name="uri">Uri.</param>
        /// <param name="source">Source.</param>
        /// <param name="role">Atbat role.</param>
        /// <returns>Uri.</returns>
        private Uri AppendSourceRoleParameters(
            Uri uri,
            LanvaLix.Source? source,
            Model.AtbatRole? role)
        {
            // Nullable enum ToString gives the member name, so the server receives the name, not
            // the number. An unset value adds no parameter.
            if (source.HasValue)
                uri = uriBuilder.AppendQueryParameters(
                    uri, new KeyValuePair<string, string>("source", source.ToString()));
            if (role.HasValue)
                uri = uriBuilder.AppendQueryParameters(
                    uri, new KeyValuePair<string, string>("role", role.ToString()));
            // The input uri is returned unchanged when both values are null.
            return uri;
        }
    }
}
