using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;
using LanvaLix.Sport.Request;

namespace Pelberia.Client.Web.Sport
{
    /// <summary>
    /// Client side proxy for server side teams commands api
    /// </summary>
    /// <seealso cref="ReadWriteCommands{Team}" />
    /// <seealso cref="Synergy.Api.Commands.Sport.ITeamsCommands" />
    public partial class TeamsCommands : ReadWriteCommands<Team>, ITeamsCommands
    {
        #region Fields

        /// <summary>
        /// Stored here as well as passed to the base, because the methods in this class build their
        /// own routes and send their own requests.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        #endregion

        /// <summary>
        /// All three dependencies are kept as given; no null checks are made here, so a null one
        /// only fails when a method first uses it.
        /// </summary>
        public TeamsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        #region Overrides

        /// <summary>Gets the URL path.</summary>
        /// <value>The URL path.</value>
        protected override string UrlPath => settings.SportBaseAddress + "/teams";

        #endregion

        #region Public methods

        /// <summary>
        /// Vyhledávání týmů podle zadaných kritérií
        /// </summary>
        /// <param name="sportId">Identifikátor sportu</param>
        /// <param name="leagueId">Identifikátor ligy</param>
        /// <param name="divisionId">Identifikátor divize</param>
        /// <param name="conferenceId">Identifikátor konference</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">Take.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověď s nalezenými týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Vyhledávání a získávání týmů" functionType="zobrazit" name="Vyhledat týmy podle základních kritérií">Vyhledávání týmů na základě sportu, ligy, divize a konference s podporou stránkování.</utmdoc>
        public async Task<PagedResponse<Team>> Search(string sportId, string leagueId, string divisionId, string conferenceId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Sort is left unset, so this overload never sends a sort order; only the overload
            // that takes the parameter object can send one.
            var searchTeamsParams = new SearchTeamsParams()
            {
                Skip = skip,
                Take = take,
                SportId = sportId,
                LeagueId = leagueId,
                DivisionId = divisionId,
                ConferenceId = conferenceId,
            };

            // Delegates to the parameter-object overload, so the query keys and paging are built
            // in one place.
            return await Search(searchTeamsParams, cancellationToken);
        }

        /// <summary>
        /// Vyhledávání týmů podle zadaných kritérií
        /// </summary>
        /// <param name="searchTeamsParams">Parametry vyhledávání</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověď s nalezenými týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Vyhledávání a získávání týmů" functionType="zobrazit" name="Vyhledat týmy s parametry">Vyhledávání týmů pomocí kompletní sady parametrů včetně řazení.</utmdoc>
        public async Task<PagedResponse<Team>> Search(SearchTeamsParams searchTeamsParams, CancellationToken cancellationToken = default)
        {
            // Route is {UrlPath}/search, where UrlPath is the sport base address followed by
            // "/teams".
            var uri = uriBuilder.Create(UrlPath, "search");

            // All five criteria are passed even when null or empty; whether empty values are left
            // out of the query is up to the URI builder. Unlike RequestSearchByMultipleParams,
            // nothing is filtered here first.
            uri = uriBuilder.AppendQueryParameters(uri,
                new KeyValuePair<string, string>("sportid", searchTeamsParams.SportId),
                new KeyValuePair<string, string>("leagueid", searchTeamsParams.LeagueId),
                new KeyValuePair<string, string>("divisionid", searchTeamsParams.DivisionId),
                new KeyValuePair<string, string>("conferenceid", searchTeamsParams.ConferenceId),
                new KeyValuePair<string, string>("sort", searchTeamsParams.Sort));

            // Paging is appended last, after the filter parameters, and skip or take may be null.
            var url = uriBuilder.AppendPagingParameters(uri, searchTeamsParams.Skip, searchTeamsParams.Take);

            // A null searchTeamsParams throws NullReferenceException above, before any request is
            // sent.
            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        /// <summary>
        /// Vyhledávání týmů pomocí více parametrů (sport, ligy, divize, konference)
        /// </summary>
        /// <param name="sportId">Identifikátor sportu</param>
        /// <param name="leagueIds">Pole identifikátorů lig</param>
        /// <param name="divisionIds">Pole identifikátorů divizí</param>
        /// <param name="conferenceIds">Pole identifikátorů konferencí</param>
        /// <param name="permissionGroupIds">Pole identifikátorů oprávnění</param>
        /// <param name="teamName">Název týmu (částečný název)</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">Take.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověď s nalezenými týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Vyhledávání a získávání týmů" functionType="zobrazit" name="Vyhledat týmy s více parametry">Pokročilé vyhledávání týmů podle více kritérií současně.</utmdoc>
        public async Task<PagedResponse<Team>> SearchByMultipleParams(string sportId, string[] leagueIds, string[] divisionIds, string[] conferenceIds, string[] permissionGroupIds, string teamName, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Sort is set to null explicitly, so this overload never sends a sort; skip and take
            // are passed separately because this parameter type does not carry them.
            var searchParams = new SearchTeamsByMultipleParams()
            {
                SportId = sportId,
                LeagueIds = leagueIds,
                DivisionIds = divisionIds,
                ConferenceIds = conferenceIds,
                PermissionGroupIds = permissionGroupIds,
                TeamName = teamName,
                Sort = null,
            };

            // Delegates to the object overload, which shares the query building with the public
            // search.
            return await SearchByMultipleParams(searchParams, skip, take, cancellationToken);
        }

        /// <summary>
        /// Vyhledávání týmů pomocí více parametrů (sport, ligy, divize, konference)
        /// </summary>
        /// <param name="searchParams">Parametry pro vyhledávání týmů</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">Take.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověď s nalezenými týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Vyhledávání a získávání týmů" functionType="zobrazit" name="Vyhledat týmy s více parametry">Pokročilé vyhledávání týmů podle více kritérií současně.</utmdoc>
        public async Task<PagedResponse<Team>> SearchByMultipleParams(SearchTeamsByMultipleParams searchParams, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The two multiple-parameter searches differ only in this route segment; the query
            // parameters they send are the same.
            return await RequestSearchByMultipleParams(searchParams, "searchByMultipleParams", skip, take, cancellationToken);
        }

        /// <summary>
        /// Veřejný endpoint pro získání týmů bez kontroly oprávnění serverem
        /// </summary>
        /// <param name="searchParams">Parametry pro vyhledávání týmů</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">Take.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověď s nalezenými týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Veřejný přístup" functionType="zobrazit" name="Veřejné vyhledávání týmů">Vyhledávání týmů bez kontroly oprávnění serveru pro veřejné použití.</utmdoc>
        public async Task<PagedResponse<Team>> PublicSearchByMultipleParams(SearchTeamsByMultipleParams searchParams, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Same query as SearchByMultipleParams but sent to the route the server serves without
            // checking permissions, so callers must not rely on it to filter by permission.
            return await RequestSearchByMultipleParams(searchParams, "publicsearchbymultipleparams", skip, take, cancellationToken);
        }

        /// <summary>
        /// Pro získání týmu podle id včetně smazaných týmů
        /// </summary>
        /// <param name="id">Id týmu</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Odpověď s nalezeným týmem</returns>
        public async Task<Response<Team>> GetByIdWithDeleted(string id, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'teams/{id}/include-deleted' endpoint
            var uri = UriBuilder.Create(UrlPath, id, "include-deleted");

            // Process the request
            return await webApiClient.Get<Response<Team>>(uri, cancellationToken);
        }

        /// <summary>
        /// Pro týmy k dispozici konkrétnímu uživateli, jako nejvýše v tomto pořadí:
        /// 1 .Týmy v MyTeams
        /// 2. Týmy, kde má uživatel explicitní přiřazené detailní oprávnění
        /// 3. Týmy, kde má uživatel explicitní přiřazeno oprávnění ve zvoleném seasonu nebo odpovídající ostatní/globální oprávnění
        /// </summary>
        /// <param name="sportId">Identifikátor sportu</param>
        /// <param name="seasonId">Identifikátor sezóny (volitelný)</param>
        /// <param name="userTeamOwned">Propustit v odpovědi pouze MyTeams (volitelný)</param>
        /// <param name="skip">Počet záznamů k přeskočení</param>
        /// <param name="take">Počet záznamů k vrácení</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Týmy podle sportu" functionType="zobrazit" name="Týmy podle sportu a typu vlastnictví">Získávání týmů podle sportu s možností filtrování MyTeams a konkrétní sezónou.</utmdoc>
        public async Task<PagedResponse<Team>> GetBySport(string sportId, string seasonId = null, bool? userTeamOwned = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'sports/{sportId}/teams' endpoint
            var uri = uriBuilder.Create(settings.SportBaseAddress, "sports", sportId, "teams");
            // The seasonId key is only added when a value is given, so an empty string and null
            // both mean no season filter.
            if (!string.IsNullOrEmpty(seasonId))
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
            }

            // False and null send the same request, because the parameter is only added when the
            // value is true.
            if (userTeamOwned == true)
            {
                // The bool is written in lower case, so the query value is "true" rather than
                // "True".
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("userTeamOwned", userTeamOwned.Value.ToString().ToLower()));
            }

            // Construct the path with paging to 'sports/{sportId}/teams' endpoint
            var url = uriBuilder.AppendPagingParameters(uri, skip, take);

            // Process the request
            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        /// <summary>
        /// Pro získání vlastních a sdílených MyTeams
        /// </summary>
        /// <param name="sportId">Identifikátor sportu</param>
        /// <param name="seasonId">Identifikátor sezóny (volitelný)</param>
        /// <param name="skip">Počet záznamů k přeskočení</param>
        /// <param name="take">Počet záznamů k vrácení</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Týmy podle sportu" functionType="zobrazit" name="MyTeams pro sport">Získávání vlastních a sdílených MyTeams uživatele podle sportu.</utmdoc>
        public async Task<PagedResponse<Team>> GetBySportUserScoped(string sportId, string seasonId = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'sports/{sportId}/teams/userscoped' endpoint
            var uri = uriBuilder.Create(settings.SportBaseAddress, "sports", sportId, "teams", "userscoped");
            // An empty or null seasonId adds nothing to the query.
            if (!string.IsNullOrEmpty(seasonId))
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
            }

            // Construct the path with paging to 'sports/{sportId}/teams/userscoped' endpoint
            var url = uriBuilder.AppendPagingParameters(uri, skip, take);

            // Process the request
            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        /// <summary>
        /// Pro týmy veřejně přístupné podle sportu
        /// </summary>
        /// <param name="sportId">Identifikátor sportu</param>
        /// <param name="seasonId">Identifikátor sezóny (volitelný)</param>
        /// <param name="skip">Počet záznamů k přeskočení</param>
        /// <param name="take">Počet záznamů k vrácení</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Veřejný přístup" functionType="zobrazit" name="Veřejné týmy podle sportu">Získávání veřejně přístupných týmů podle sportu bez kontroly oprávnění.</utmdoc>
        public async Task<PagedResponse<Team>> GetPublicBySport(string sportId, string seasonId = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'sports/{sportId}/publicteams' endpoint
            var uri = uriBuilder.Create(settings.SportBaseAddress, "sports", sportId, "publicteams");
            // An empty or null seasonId adds nothing to the query.
            if (!string.IsNullOrEmpty(seasonId))
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
            }

            // Construct the path with paging to 'sports/{sportId}/publicteams' endpoint
            var url = uriBuilder.AppendPagingParameters(uri, skip, take);

            // Process the request
            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        /// <summary>
        /// Pro získání týmů podle daného id konference
        /// </summary>
        /// <param name="conferenceId">Id konference</param>
        /// <param name="skip">Počet záznamů k přeskočení</param>
        /// <param name="take">Počet záznamů k vrácení</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Týmy podle hierarchie" functionType="zobrazit" name="Týmy podle konference">Získávání týmů podle konkrétní konference v hierarchii soutěží.</utmdoc>
        public async Task<PagedResponse<Team>> GetByConference(string conferenceId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'conferences/{conferenceId}/teams' endpoint
            var uri = uriBuilder.Create(settings.SportBaseAddress, "conferences", conferenceId, "teams");

            // Construct the path with paging to 'conferences/{conferenceId}/teams' endpoint
            var url = uriBuilder.AppendPagingParameters(uri, skip, take);

            // Process the request
            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        /// <summary>
        /// Pro získání týmů podle daného id divize
        /// </summary>
        /// <param name="divisionId">Id divize</param>
        /// <param name="skip">Počet záznamů k přeskočení</param>
        /// <param name="take">Počet záznamů k vrácení</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Týmy podle hierarchie" functionType="zobrazit" name="Týmy podle divize">Získávání týmů podle konkrétní divize v hierarchii soutěží.</utmdoc>
        public async Task<PagedResponse<Team>> GetByDivision(string divisionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'divisions/{divisionId}/teams' endpoint
            var uri = uriBuilder.Create(settings.SportBaseAddress, "divisions", divisionId, "teams");

            // Construct the path with paging to 'divisions/{divisionId}/teams' endpoint
            var url = uriBuilder.AppendPagingParameters(uri, skip, take);

            // Process the request
            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        /// <summary>
        /// Pro získání týmů s aplikovanými statistikami zvolené competition v zadaném seasonu
        /// </summary>
        /// <param name="leagueId">Id ligy</param>
        /// <param name="divisionId">Id divize</param>
        /// <param name="competitionId">Id competition</param>
        /// <param name="seasonId">Id sezóny</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Týmy s statistikami" functionType="zobrazit" name="Týmy s statistikami v lize">Získávání týmů s aplikovanými statistikami zvolené competition v konkrétním seasonu a lize.</utmdoc>
        public async Task<PagedResponse<Team>> GetTeamsWithStatsAsync(string leagueId, string divisionId, string competitionId, string seasonId, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'leagues/{leagueId}/teamswithstats' endpoint
            var uri = uriBuilder.Create(settings.SportBaseAddress, "leagues", leagueId, "teamswithstats");

            // Append query parameters
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("divisionid", divisionId), new KeyValuePair<string, string>("competitionid", competitionId), new KeyValuePair<string, string>("seasonid", seasonId));

            // Process the request
            return await webApiClient.Get<PagedResponse<Team>>(uri, cancellationToken);
        }

        /// <summary>
        /// Pro získání týmů podle daného id ligy
        /// </summary>
        /// <param name="leagueId">Id ligy</param>
        /// <param name="skip">Počet záznamů k přeskočení</param>
        /// <param name="take">Počet záznamů k vrácení</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Týmy podle hierarchie" functionType="zobrazit" name="Týmy podle ligy">Získávání týmů podle konkrétní ligy v hierarchii soutěží.</utmdoc>
        public async Task<PagedResponse<Team>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Construct the path to 'leagues/{leagueId}/teams' endpoint
            var uri = uriBuilder.Create(settings.SportBaseAddress, "leagues", leagueId, "teams");

            // Construct the path with paging to 'leagues/{leagueId}/teams' endpoint
            var url = uriBuilder.AppendPagingParameters(uri, skip, take);

            // Process the request
            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        /// <summary>
        /// Pro týmy podle seznamu ligových id
        /// </summary>
        /// <param name="leagueIds">Id lig</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">Take.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Týmy podle hierarchie" functionType="zobrazit" name="Týmy podle více lig">Získávání týmů podle seznamu id konkrétních lig v hierarchii soutěží.</utmdoc>
        public async Task<PagedResponse<Team>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Sent as a POST with the league ids and paging in the body rather than the query,
            // which keeps the URL short however many ids are given.
            return await webApiClient.Post<GetByLeaguesRequest, PagedResponse<Team>>(
                 uriBuilder.Create(settings.SportBaseAddress, "leagues", "teams"),
                 new GetByLeaguesRequest()
                 {
                     LeagueIds = leagueIds,
                     Skip = skip,
                     Take = take
                 }, cancellationToken);
        }

        /// <summary>
        /// Pro veřejně přístupné týmy podle daných leagueId
        /// </summary>
        /// <param name="leagueIds">Id leag</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">Take.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověř s týmy</returns>
        /// <utmdoc primaryGroup="Týmy" group="Veřejný přístup" functionType="zobrazit" name="Veřejné týmy podle lig">Získávání veřejně přístupných týmů podle seznamu ligových ID bez kontroly oprávnění.</utmdoc>
        public async Task<PagedResponse<Team>> GetPublicByLeague(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Same request body as GetByLeagues, sent to the publicteams route instead of teams.
            var uri = uriBuilder.Create(settings.SportBaseAddress, "leagues", "publicteams");

            // Paging is sent in the body, so AppendPagingParameters is not used here.
            return await webApiClient.Post<GetByLeaguesRequest, PagedResponse<Team>>(
                uri,
                new GetByLeaguesRequest()
                {
                    LeagueIds = leagueIds,
                    Skip = skip,
                    Take = take
                }, cancellationToken);
        }

        /// <summary>
        /// Metoda umožňuje získat týmy s daným externím identifikátorem zadaného typu
        /// </summary>
        /// <param name="type">Parametr identifikuje službu pomocí které je externí identifikátor spravován. Např. ExternalSourceType.Synergy.</param>
        /// <param name="ids">List predikátů, podle kterých mají být týmy získány.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Dictionary seznamů týmů vč. externích IDs. Klíčem je externí identifikátor předaný v parametru ids.</returns>
        /// <utmdoc primaryGroup="Týmy" group="Externí identifikátory" functionType="zobrazit" name="Týmy podle externích IDs">Získávání týmů podle seznamu externích identifikátorů dané služby.</utmdoc>
        public async Task<IEnumerable<KeyValuePair<string, IEnumerable<Team>>>> GetByExternalIds(ExternalSourceType type, IEnumerable<string> ids, CancellationToken cancellationToken = default)
        {
            // The enum is sent as its integer value, so renumbering ExternalSourceType members
            // would change the route the server receives.
            var uri = uriBuilder.Create(UrlPath, "externalids", ((int)type).ToString());

            // The result is a sequence of pairs rather than a dictionary; each key is one of the
            // requested external ids.
            return await webApiClient.Post<IEnumerable<string>, IEnumerable<KeyValuePair<string, IEnumerable<Team>>>>(
                uri,
                ids, cancellationToken);
        }

        /// <summary>
        /// Umožňuje aktualizovat externí identifikátory týmu
        /// </summary>
        /// <param name="dict">Klíčem slovníku je vnitřní identifikátor týmu (id v Synergy), hodnotou je seznam externích identifikátorů</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <utmdoc primaryGroup="Týmy" group="Externí identifikátory" functionType="aktualizovat" name="Aktualizace externích IDs">Aktualizace externích identifikátorů týmů podle dodaného slovníku.</utmdoc>
        public async Task UpdateExternalIds(Dictionary<string, List<ExternalSourceId>> dict, CancellationToken cancellationToken = default)
        {
            // The keys are internal team ids and the values are lists of external ids; no response
            // body is read.
            await webApiClient.Post<Dictionary<string, List<ExternalSourceId>>>(uriBuilder.Create(UrlPath, "externalids", "update"), dict, cancellationToken);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Vyhledávání týmů pomocí více parametrů (sport, ligy, divize, konference)
        /// </summary>
        /// <param name="searchParams">Parametry pro vyhledávání týmů</param>
        /// <param name="routeToAction">Cesta k serveru</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">Take.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověď s nalezenými týmy</returns>
        private async Task<PagedResponse<Team>> RequestSearchByMultipleParams(SearchTeamsByMultipleParams searchParams, string routeToAction, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Starts empty, so when no criterion is set the query keeps only the optional name,
            // sort and paging.
            var queryParams = new List<KeyValuePair<string, string>>();

            // The null-conditional operators let a null searchParams through, which gives an
            // unfiltered search instead of an exception.
            if (!string.IsNullOrEmpty(searchParams?.SportId))
            {
                queryParams.Add(new KeyValuePair<string, string>("sportid", searchParams.SportId));
            }

            // FillPairs adds the entries for each array under the given key; the arrays may be
            // null.
            FillPairs(queryParams, "leagueids", searchParams?.LeagueIds);
            FillPairs(queryParams, "divisionids", searchParams?.DivisionIds);
            FillPairs(queryParams, "conferenceids", searchParams?.ConferenceIds);
            FillPairs(queryParams, "permissiongroupids", searchParams?.PermissionGroupIds);

            var uri = uriBuilder.Create(UrlPath, routeToAction);

            // AppendQueryParameters is skipped when there are no criteria, so no empty parameter
            // set is appended.
            if (queryParams.Any())
            {
                uri = uriBuilder.AppendQueryParameters(uri, queryParams.ToArray());
            }

            // TeamName and Sort are appended one at a time after the criteria, each only when not
            // null or empty.
            if (!string.IsNullOrEmpty(searchParams?.TeamName))
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("teamname", searchParams.TeamName));
            }

            if (!string.IsNullOrEmpty(searchParams?.Sort))
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("sort", searchParams.Sort));
            }

            // Paging comes last, after all the filters.
            var url = uriBuilder.AppendPagingParameters(uri, skip, take);

            return await webApiClient.Get<PagedResponse<Team>>(url, cancellationToken);
        }

        #endregion
    }
}
