/*
 * Builds query URLs against the configured main API, sends them through the injected web client,
 * and turns each response table into typed model lists with TableParser and GenericMapper. Every
 * call reads the user service at call time, for the token, the credential flags or the team ID, so
 * that service must be signed in before these methods run. GetSeasons and GetTeams keep
 * per-instance dictionaries keyed by the full request URL. Report-style queries all go through one
 * report endpoint, and the report spec string picks the dataset. Failures are reported by return
 * value, not by exception, except in GetServiceConfig.
 */
using Serilog;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Most public methods are virtual, so a subclass can replace single queries while reusing the
    /// constructor-injected services and caches.
    /// </summary>
    public class DataServiceBase : IDataService
    {
        private readonly IUserService _userService;
        private readonly IConfigurationService _configurationService;
        private readonly IWebServiceClient _webClient;
        private readonly IUserPreferencesService _userPreferences;

        /// <summary>
        /// Keyed by the whole request URL, which includes the token and the sport ID, so each user
        /// and sport gets its own entry. Entries are only added when a caller passes useCache, and
        /// nothing in this class removes them.
        /// </summary>
        private Dictionary<string, List<SeasonLeagueModel>> _seasonLeaguesCache = new Dictionary<string, List<SeasonLeagueModel>>();
        /// <summary>
        /// Holds the same list instance that GetTeams returns, so a caller that changes a returned
        /// list also changes later cache hits for that URL.
        /// </summary>
        private Dictionary<string, List<TeamModel>> _teamsCache = new Dictionary<string, List<TeamModel>>();

        /// <summary>
        /// League IDs in this list are dropped from season data before GetSeasons(List) picks
        /// defaults or groups leagues.
        /// </summary>
        private readonly List<uint> _hiddenLeagues = new List<uint> { 64 };

        public DataServiceBase(IConfigurationService configurationService, IUserService userService, IWebServiceClient webClient, IUserPreferencesService userPreferences)
        {
            _userService = userService;
            _configurationService = configurationService;
            _webClient = webClient;
            _userPreferences = userPreferences;
        }

        /// <summary>
        /// Lets subclasses read the user's legacy-API flag; no method in this class reads it.
        /// </summary>
        protected bool UseLegacyAPI => _userService.UseLegacyAPI;

        /// <summary>
        /// Unlike the other queries, this one turns any thrown exception into a logged error plus a
        /// returned message, so callers always get a string. When the result has an error with an
        /// exception, the exception details are returned in place of the response text. When the
        /// error has no exception, the response text is returned.
        /// </summary>
        public async Task<string> GetServiceConfig()
        {
            try
            {
                var url = $"{_configurationService.MainAPIUrl}/ServiceConfig";
                var result = await _webClient.DoGetRequest(url);

                return result.Error?.Exception?.FullDetails() ?? result.Response;
            }
            catch (Exception e)
            {
                Log.Error(e, e.FullDetails());
                return $"Error: failed to get service config information. {e.Message}";
            }
            
        }

        /// <summary>
        /// Returns null when the request fails, while GetUploadFiles returns an empty list, so
        /// callers must check for null here.
        /// </summary>
        public virtual async Task<List<UploadItem>> GetUploadJobs()
        {
            var url = _configurationService.MainAPIUrl + "/GetCustomerUploadJobs";
            // The token is URL-encoded because it travels as a query value and may hold reserved
            // characters.
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<UploadItem>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// An empty array returns an empty list without any request. A null array throws when its
        /// Length is read.
        /// </summary>
        public virtual async Task<List<UploadFileDTO>> GetUploadFiles(int[] uploadJobIds)
        {
            if (uploadJobIds.Length == 0)
            {
                return new List<UploadFileDTO>();
            }

            var url = _configurationService.MainAPIUrl + "/GetCustomerUploadFiles";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            // IDs are joined before encoding, so [3, 7] becomes "3,7" and is sent as "3%2c7".
            url += "&strUploadJobIDs=" + HttpUtility.UrlEncode(String.Join(",", uploadJobIds));

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<UploadFileDTO>(TableParser.ParseTableResult(result.Response));
            }

            return new List<UploadFileDTO>();
        }

        public virtual async Task<List<DownloadItemModel>> GetDownloadItems()
        {
            var url = _configurationService.MainAPIUrl + "/GetCustomerDownloadJobs";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<DownloadItemModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// Uses the invite access code instead of the session token. Rows come back one per season
        /// and league, and they are grouped by LeagueID, so each league appears once, with the name
        /// and sport of its first row. For example, rows (L5,S1), (L5,S2), (L9,S1) give leagues 5
        /// and 9, in that order.
        /// </summary>
        public virtual async Task<List<LeagueModel>> GetFilmExchangeLeagues(string accessCode)
        {
            var url = _configurationService.MainAPIUrl + "/GetFilmExchangeAccountLeagues";
            url += "?code=" + accessCode.UrlEncode();
            var result = await _webClient.DoGetRequest(url);
            if (result.Success)
            {
                var seasonLeagues = GenericMapper.Map<SeasonLeagueModel>(TableParser.ParseTableResult(result.Response));
                var slByLeagueGroup = seasonLeagues.GroupBy(sl => sl.LeagueID);

                var list = new List<LeagueModel>();
                foreach (var sbl in slByLeagueGroup)
                {
                    list.Add(new LeagueModel()
                    {
                        LeagueID = sbl.Key,
                        LeagueName = sbl.First().LeagueName,
                        SportTypeID = sbl.First().SportTypeID
                    });
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Also keyed by the access code, not the token; it returns null when the request fails.
        /// </summary>
        public virtual async Task<List<TeamModel>> GetFilmExchangeTeams(string accessCode, uint leagueID)
        {
            var url = _configurationService.MainAPIUrl + "/GetFilmExchangeAccountTeams";
            url += "?code=" + accessCode.UrlEncode();
            url += "&iLeagueID=" + leagueID;
            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<TeamModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// Film exchange users hit a separate endpoint with no sport filter. Other users send their
        /// sport preference, so changing sport produces a new cache key. A failed request returns
        /// an empty list and caches nothing. With useCache false, any existing entry is ignored and
        /// is not refreshed.
        /// </summary>
        public virtual async Task<List<SeasonModel>> GetSeasons(bool useCache = false)
        {
            var url = _configurationService.MainAPIUrl;

            // If user is a FXC user
            if (_userService.Credential.IsFilmExchangeUser)
            {
                url += "/GetFilmExchangeSeasons";
                url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            }
            else
            {
                url += "/GetSeasons2";
                url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
                // The enum is cast so its numeric ID is sent, not its name.
                url += "&sportTypeId=" + (int) _userPreferences.Sport;
            }

            var seasonLeagues = new List<SeasonLeagueModel>();
            if (useCache && _seasonLeaguesCache.ContainsKey(url))
            {
                // The cached list is passed on as is; the filtering below builds a new list and
                // leaves the cached one untouched.
                seasonLeagues = _seasonLeaguesCache[url];
            }
            else
            {
                var result = await _webClient.DoGetRequest(url);
                if (result.Success)
                {
                    seasonLeagues = GenericMapper.Map<SeasonLeagueModel>(TableParser.ParseTableResult(result.Response));
                    if (useCache)
                    {
                        _seasonLeaguesCache[url] = seasonLeagues;
                    }
                }
                else
                {
                    return new List<SeasonModel>();
                }
            }

            return GetSeasons(seasonLeagues);
        }

        /// <summary>
        /// Turns flat season-league rows into one SeasonModel per distinct SeasonID, and each
        /// season gets the full list of distinct leagues. Example: rows (S1,L2), (S2,L2 default),
        /// (S2,L3) give seasons S1 and S2. S2 is the default season, and both seasons list L2 and
        /// L3, with L2 marked default because it is the first league.
        /// </summary>
        protected List<SeasonModel> GetSeasons(List<SeasonLeagueModel> seasonLeagues)
        {
            seasonLeagues = seasonLeagues.Where(sl => !_hiddenLeagues.Contains(sl.LeagueID)).ToList();
            // The default row falls back in order: default and selected, then default, then the
            // first row. It is null only when no rows are left after filtering.
            var def = seasonLeagues.FirstOrDefault(e => e.IsDefault && e.IsSelected) ?? seasonLeagues.FirstOrDefault((e => e.IsDefault)) ?? seasonLeagues.FirstOrDefault();
            var seasonsById = seasonLeagues.GroupBy(s => s.SeasonID);

            // Keeps the first row of each league, in order of first appearance, so league names
            // and sports come from that row.
            var uniqueLeagues = seasonLeagues.GroupBy(sl => sl.LeagueID).Select(g => g.FirstOrDefault()).ToList();

            var defaultLeague = uniqueLeagues.FirstOrDefault();

            var seasons = new List<SeasonModel>();

            // If filtering leaves no rows, no seasons are built. This guard also ensures def is
            // non-null where it is read below.
            if (defaultLeague != null)
            {
                // Every season gets the sport type of the first league, even when other leagues
                // carry a different SportTypeID.
                var sportTypeID = defaultLeague.SportTypeID;

                foreach (var uniqueSeasonId in seasonsById)
                {
                    var r = new SeasonModel(sportTypeID);
                    r.SeasonID = uniqueSeasonId.Key;
                    r.IsDefault = def.SeasonID == r.SeasonID;
                    // The default league is always the first unique league, chosen on its own and
                    // not from the row picked as the default season.
                    r.Leagues = new System.Collections.ObjectModel.ObservableCollection<LeagueModel>(uniqueLeagues.Select(l => new LeagueModel { LeagueID = l.LeagueID, SeasonID = r.SeasonID, LeagueName = l.LeagueName, IsDefault = l.LeagueID == defaultLeague.LeagueID, SportTypeID = l.SportTypeID }));
                    seasons.Add(r);
                }
            }

            return seasons;
        }

        /// <summary>
        /// forDownload is part of the URL, so download and non-download team lists are cached
        /// apart. A cache hit returns with no request, and a failed request returns null without
        /// caching.
        /// </summary>
        public virtual async Task<List<TeamModel>> GetTeams(uint leagueID, uint seasonID, bool forDownload, bool useCache = false)
        {
            var url = _configurationService.MainAPIUrl + "/GetTeams2";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iLeagueID=" + leagueID;
            url += "&iSeasonID=" + seasonID;
            url += "&forDownload=" + (forDownload ? "True" : "False");

            if (useCache && _teamsCache.ContainsKey(url))
            {
                return _teamsCache[url];
            }

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                var res = GenericMapper.Map<TeamModel>(TableParser.ParseTableResult(result.Response));
                if (useCache)
                {
                    _teamsCache[url] = res;
                }
                return res;
            }

            return null;
        }

        /// <summary>
        /// multiAngle picks a direct endpoint. Otherwise the games come from a report query. Here
        /// useCache does not touch the local dictionaries. It only sets the OutputType flag sent to
        /// the server. linkedGamesVideos is sent only on the multi-angle path.
        /// </summary>
        public virtual async Task<List<GameModel>> GetGames(uint seasonID, uint leagueID, uint teamID, bool useCache = false, bool multiAngle = false, bool linkedGamesVideos = false)
        {
            var url = _configurationService.MainAPIUrl;

            if (multiAngle)
            {
                url += "/GetGamesWithAngleUploadProgress3";
                url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
                url += "&sportID=" + (int) _userPreferences.Sport;
                url += "&leagueID=" + leagueID;
                url += "&seasonID=" + seasonID;
                url += "&teamID=" + teamID;
                // String concatenation writes the bool as "True" or "False".
                url += "&linkedGamesVideos=" + linkedGamesVideos;
            }
            else
            {
                // For season 3, league 5 and team 12 this yields
                // "VEGameUploads:Season=3;League=5;Team=12".
                var strReport = $"VEGameUploads:Season={seasonID};League={leagueID};Team={teamID}";
                var strColumns = "";
                // The flag defaults to asking the server to generate fresh data. It switches to
                // the cached value only on request.
                var outputType = OutputType.Generate;
                if (useCache)
                {
                    outputType = OutputType.UseCache;
                }
                if (!strReport.Contains(":"))
                {
                    strReport = "VEGameUploads:" + strReport;
                }

                url += "/GetReportData6";
                url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
                // Appends the numeric constant, 0 or 1, as digits.
                url += "&OutputType=" + outputType;
                url += "&strColumns=" + strColumns;
                url += "&strReport=" + strReport;
            }
            
            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<GameModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// Returns a list even though it asks for one game, and null on failure. This method is not
        /// virtual.
        /// </summary>
        public async Task<List<GameModel>> GetGameDetails(int gameID)
        {
            var url = _configurationService.MainAPIUrl;
            url += "/GetGameDetails";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&gameID=" + gameID;

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<GameModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// Always asks the server to generate the report. There is no cache option.
        /// </summary>
        public virtual async Task<List<GameModel>> GetFilmExchangeGames(uint seasonID, uint leagueID, uint teamID)
        {
            var strReport = $"VEFilmExGames:Season={seasonID};League={leagueID};Team={teamID}";
            var strColumns = "";
            var outputType = OutputType.Generate;
            if (!strReport.Contains(":"))
            {
                strReport = "VEFilmExGames:" + strReport;
            }

            var url = _configurationService.MainAPIUrl + "/GetReportData6";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&OutputType=" + outputType;
            url += "&strColumns=" + strColumns;
            url += "&strReport=" + strReport;
            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<GameModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        public virtual async Task<List<VideoModel>> GetFilmExchangeNonGames()
        {
            // Season and league are fixed in the spec. The team comes from the signed-in
            // credential.
            var strReport = $"VENonGameDownloads:Season=0;League=75;Team={_userService.Credential.CustomerTeamID}";
            var strColumns = "";
            var outputType = OutputType.Generate;

            var url = _configurationService.MainAPIUrl + "/GetReportData6";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&OutputType=" + outputType;
            url += "&strColumns=" + strColumns;
            url += "&strReport=" + strReport;
            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<VideoModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// Posts a named method call instead of a query string. The result is true only when the
        /// response text is exactly "1". Any other text, including a missing response, gives false.
        /// </summary>
        public virtual async Task<bool> CheckFilmExchangeInvite(string accessCode)
        {
            var url = _configurationService.MainAPIUrl;

            // The argument array alternates parameter name and value.
            var res = await _webClient.DoPostMethodRequest(url, "IsFilmExchangeInviteActivated2", "UInt32", new object[] { "code", accessCode });

            return (res.Response == "1");
        }

        /// <summary>
        /// Reports only whether the post succeeded; no response content is read.
        /// </summary>
        public virtual async Task<bool> LinkFilmExchangeInviteToMyAccount(string accessCode)
        {
            var url = _configurationService.MainAPIUrl;

            var result = await _webClient.DoPostMethodRequest(url, "LinkFilmExchangeInvite3", "String",
                new object[] { "token", HttpUtility.UrlEncode(_userService.Token), "code", accessCode });

            return result.Success;
        }

        /// <summary>
        /// Returns null on success and a non-null string on failure. The string is the error type
        /// name, or empty when no error object came back, so callers must test for null and not for
        /// an empty string. Each text field is URL-encoded; teamID is numeric and goes in as is.
        /// </summary>
        public virtual async Task<string> CreateFilmExchangeAccount(string firstName, string lastName, string email,
            uint teamID, string title, string phone, string accessCode)
        {
            var url = _configurationService.MainAPIUrl + "/CreateFilmExchangeAccount2";
            url += string.Format("?firstname={0}&lastname={1}&email={2}&teamid={3}&title={4}&phone={5}&code={6}", firstName.UrlEncode(),
                lastName.UrlEncode(), email.UrlEncode(), teamID, title.UrlEncode(), phone.UrlEncode(),
                accessCode.UrlEncode());

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return null;
            }
            else
            {
                // The error and its exception may be absent, so both are read null-safely here,
                // as the return below also checks result.Error for null.
                Log.Error(result.Error?.Exception, result.Error?.Exception?.FullDetails() ?? "CreateFilmExchangeAccount request failed.");
            }
            // The ErrorType enum name is what callers get back as the failure reason.
            return result.Error != null ? result.Error.ErrorType.ToString() : string.Empty;
        }

        /// <summary>
        /// An empty ID list is sent as "0", and [4, 9] as "4,9". A null list throws when Count is
        /// read.
        /// </summary>
        public virtual async Task<bool> SendFilmExchangeInviteWithIDs(string toName, string toEmail,
            List<uint> gameIDs, bool isGameVideo)
        {
            var url = _configurationService.MainAPIUrl;

            var result = await _webClient.DoPostMethodRequest(url, "SendFilmExchangeInvite3", "String",
                new object[]
                {
                    "token", HttpUtility.UrlEncode(_userService.Token),
                    "toName", toName,
                    "toEmail", toEmail,
                    "gameIDs", gameIDs.Count == 0 ? "0" : string.Join(",", gameIDs),
                    "isGameVideo", isGameVideo
                });

            return result.Success;
        }

        /// <summary>
        /// Uses the older invite method, which takes only recipient name and email.
        /// </summary>
        public virtual async Task<bool> SendFilmExchangeInviteWithoutIDs(string toName, string toEmail)
        {
            var url = _configurationService.MainAPIUrl;

            var result = await _webClient.DoPostMethodRequest(url, "SendFilmExchangeInvite", "String",
                new object[] { "token", HttpUtility.UrlEncode(_userService.Token), "toName", toName, "toEmail", toEmail });

            return result.Success;
        }

        /// <summary>
        /// A film exchange user limited to invites gets a "VEFX" report filtered by invite IDs.
        /// With invites 11 and 12 the spec reads
        /// "VEFXGameDownloads:Season=3;League=5;Team=12;InviteID=11,12". All other users get
        /// "VEGameDownloads:...". useCache maps to the server flag through OutputType.Get.
        /// </summary>
        public virtual async Task<List<GameVideoModel>> GetUploadedGameVideos(uint seasonID, uint leagueID, uint teamID, bool useCache = false)
        {
            var strReport = $"GameDownloads:Season={seasonID};League={leagueID};Team={teamID}";
            var strColumns = "";
            if (_userService.Credential.IsFilmExchangeUser && !_userService.Credential.FilmExchangeAllGames)
            {
                // Invite IDs are joined with commas. An empty list leaves "InviteID=" with nothing
                // after it.
                strReport = "VEFX" + strReport + ";InviteID=" + string.Join(",", _userService.Credential.FilmExchangeInviteIDs);
            }
            else
            {
                strReport = "VE" + strReport;
            }

            if (!strReport.Contains(":"))
            {
                strReport = "VEGameDownloads:" + strReport;
            }

            var url = _configurationService.MainAPIUrl + "/GetReportData6";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&OutputType=" + OutputType.Get(useCache);
            url += "&strColumns=" + strColumns;
            url += "&strReport=" + strReport;
            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<GameVideoModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        public virtual async Task<List<GameRawVideoFileModel>> GetGameRawVideoFiles(int gameID)
        {
            var url = _configurationService.MainAPIUrl + "/GetDownloadFilesForGame";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iGameID=" + gameID;

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<GameRawVideoFileModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        public virtual async Task<List<GameRawVideoModel>> GetGameRawVideos(int gameID)
        {
            var url = _configurationService.MainAPIUrl + "/GetGameRawDownloadFiles";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iGameID=" + gameID;

            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<GameRawVideoModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// Invite-limited film exchange users are filtered by invite IDs and get no team. All other
        /// users get the team from their credential. For team 12 the spec reads
        /// "VENonGameDownloads:Season=0;League=75;Team=12".
        /// </summary>
        public virtual async Task<List<VideoModel>> GetUploadedNonGameVideos(bool useCache = false)
        {
            var strReport = "NonGameDownloads:Season=0;League=75";
            var strColumns = "";
            if (_userService.Credential.IsFilmExchangeUser && !_userService.Credential.FilmExchangeAllGames)
            {
                strReport = "VEFX" + strReport + ";InviteID=" + string.Join(",", _userService.Credential.FilmExchangeInviteIDs);
            }
            else
            {
                strReport = $"VE{strReport};Team={_userService.Credential.CustomerTeamID}";
            }

            if (!strReport.Contains(":"))
            {
                strReport = "VEGameDownloads:" + strReport;
            }

            var url = _configurationService.MainAPIUrl + "/GetReportData6";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&OutputType=" + OutputType.Get(useCache);
            url += "&strColumns=" + strColumns;
            url += "&strReport=" + strReport;
            var result = await _webClient.DoGetRequest(url);

            if (result.Success)
            {
                return GenericMapper.Map<VideoModel>(TableParser.ParseTableResult(result.Response));
            }

            return null;
        }

        /// <summary>
        /// Removes the item through a GET and returns only the success flag.
        /// </summary>
        public virtual async Task<bool> RemoveNonGameUpload(int gameID, int uploadJobID)
        {
            var url = _configurationService.MainAPIUrl + "/RemoveNonGameUpload";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iGameID=" + gameID;
            url += "&iUploadJobID=" + uploadJobID;

            var result = await _webClient.DoGetRequest(url);

            return result.Success;
        }

        /// <summary>
        /// Holds the numeric flag values the report endpoint takes for OutputType. Get maps a
        /// caller's useCache bool onto them.
        /// </summary>
        private static class OutputType
        {
            public const int UseCache = 0;
            public const int Generate = 1;

            public static int Get(bool useCache)
            {
                return useCache ? UseCache : Generate;
            }
        }
    }
}
