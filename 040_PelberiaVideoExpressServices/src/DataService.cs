/*
 * Serves the app's upload, download, season, team, game and film exchange queries from the
 * VideoExpress API, unless UseLegacyAPI is set, in which case each override hands the call to
 * DataServiceBase. API results are mapped to the app's models by extension methods, and those with
 * times get the time zone from ITimeZoneService. Seasons are cached per sport, and teams per
 * league, season and download flag. Both caches are emptied when the access token changes. A
 * generation counter, bumped on each clear, lets a fetch that was in flight during a clear return
 * its result without storing it.
 */
using Refit;
using Pelberia.Common.Security;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public class DataService : DataServiceBase
    {
        private readonly IVideoExpressApiService _videoExpressApi;
        private readonly IConfigurationService _configurationService;
        private readonly IUserPreferencesService _userPreferences;
        private readonly ITimeZoneService _timeZoneService;
        /// <summary>
        /// Keyed by the sport in user preferences at request time, so switching sport reads or
        /// fills a different entry.
        /// </summary>
        private readonly Dictionary<Sport, List<SeasonLeagueModel>> _seasonsCache = new Dictionary<Sport, List<SeasonLeagueModel>>();
        /// <summary>
        /// Keyed by a struct compared field by field, so calls with equal arguments hit the same
        /// entry.
        /// </summary>
        private readonly Dictionary<GetTeamsCacheKey, List<TeamModel>> _teamsCache = new Dictionary<GetTeamsCacheKey, List<TeamModel>>();
        /// <summary>
        /// Counts cache clears; each fetch compares a copy taken before its await against this
        /// value before writing to a cache.
        /// </summary>
        private int _cacheGeneration;

        public DataService(IVideoExpressApiService videoExpressApi, IAuthenticationService authenticationService, IConfigurationService configurationService, IUserService userService, IWebServiceClient webClient, IUserPreferencesService userPreferences, ITimeZoneService timeZoneService)
            : base(configurationService, userService, webClient, userPreferences)
        {
            _videoExpressApi = videoExpressApi;
            _configurationService = configurationService;
            _userPreferences = userPreferences;
            _timeZoneService = timeZoneService;
            // Subscribed at construction, so from then on every token change empties the caches
            // and data loaded under one token is not served under another.
            authenticationService.AccessTokenChanged += ClearCaches;
        }

        /// <summary>
        /// Runs on the token-change event, possibly while a fetch is awaiting; a fetch that
        /// completes after the clear does not store its result.
        /// </summary>
        private void ClearCaches(object sender, AccessTokenChangeEventArgs e)
        {
            // Incremented before the clears so that any fetch already started sees a different
            // value when it resumes. Example: a GetTeams call reads 2, the token changes and the
            // counter becomes 3, and the call returns its list but leaves _teamsCache empty.
            _cacheGeneration++;
            _seasonsCache.Clear();
            _teamsCache.Clear();
        }

        #region Uploads
        public override async Task<List<UploadItem>> GetUploadJobs()
        {
            // Every override starts with this check and, when it is set, passes its arguments
            // unchanged to the base implementation.
            if (UseLegacyAPI) return await base.GetUploadJobs();
            return (await _videoExpressApi.GetUploads()).ToUploadItems(_timeZoneService.DisplayTimeZone);
        }

        public override async Task<bool> RemoveNonGameUpload(int gameID, int uploadJobID)
        {
            if (UseLegacyAPI) return await base.RemoveNonGameUpload(gameID, uploadJobID);
            // True is returned only after the delete completes; if the call throws, the exception
            // reaches the caller.
            await _videoExpressApi.DeleteUpload((uint)uploadJobID);
            return true;
        }

        public override async Task<List<UploadFileDTO>> GetUploadFiles(int[] uploadJobIds)
        {
            if (UseLegacyAPI) return await base.GetUploadFiles(uploadJobIds);
            // An empty id array returns an empty list without making a request.
            if (uploadJobIds.Length == 0) return new List<UploadFileDTO>();
            // All ids go to the API in one batched request, each converted to uint.
            return (await _videoExpressApi.GetUploadJobsFiles(uploadJobIds.Select(id => (uint)id).ToList())).ToUploadFileDTOs();
        }
        #endregion Uploads

        #region Downloads
        public override async Task<List<DownloadItemModel>> GetDownloadItems()
        {
            if (UseLegacyAPI) return await base.GetDownloadItems();
            return (await _videoExpressApi.GetDownloads()).ToDownloadItemModels(_timeZoneService.DisplayTimeZone);
        }
        #endregion Downloads

        #region Team manager options
        public override async Task<List<SeasonModel>> GetSeasons(bool useCache = false)
        {
            if (UseLegacyAPI) return await base.GetSeasons(useCache);

            var sport = _userPreferences.Sport;
            // With useCache false the cache is not read, but the fresh result is still written, so
            // a forced reload also refreshes the entry for later cached calls.
            if (!useCache || !_seasonsCache.TryGetValue(sport, out var seasonLeagueModels))
            {
                var generation = _cacheGeneration;
                seasonLeagueModels = (await _videoExpressApi.GetSeasons((uint)sport)).ToSeasonLeagueModels();
                // The result is stored only if no clear happened during the await; it is returned
                // either way.
                if (generation == _cacheGeneration) _seasonsCache[sport] = seasonLeagueModels;
            }

            // The cached season-league pairs go to the GetSeasons overload that takes the list,
            // and its result is returned.
            return GetSeasons(seasonLeagueModels);
        }

        public override async Task<List<TeamModel>> GetTeams(uint leagueID, uint seasonID, bool forDownload, bool useCache = false)
        {
            if (UseLegacyAPI) return await base.GetTeams(leagueID, seasonID, forDownload, useCache);

            // forDownload is part of the key, so the same league and season have separate entries
            // with and without it.
            var cacheKey = new GetTeamsCacheKey(leagueID, seasonID, forDownload);

            if (!useCache || !_teamsCache.TryGetValue(cacheKey, out var result))
            {
                var generation = _cacheGeneration;
                result = (await _videoExpressApi.GetTeams(leagueID, seasonID, forDownload)).ToTeamModels();
                if (generation == _cacheGeneration) _teamsCache[cacheKey] = result;
            }

            return result;
        }

        public override async Task<List<GameModel>> GetGames(uint seasonID, uint leagueID, uint teamID, bool useCache = false, bool multiAngle = false, bool linkedGamesVideos = false)
        {
            if (UseLegacyAPI) return await base.GetGames(seasonID, leagueID, teamID, useCache, multiAngle, linkedGamesVideos);
            // The five flags are filled by position from the two options. The second is true only
            // when both multiAngle and linkedGamesVideos are set, the fourth is always false, and
            // the others follow multiAngle. For example, multiAngle false with linkedGamesVideos
            // true sends all five as false.
            return (await _videoExpressApi.GetGames(leagueID, seasonID, teamID, multiAngle, multiAngle && linkedGamesVideos, multiAngle, false, multiAngle)).ToGameModels(_timeZoneService.DisplayTimeZone);
        }

        public override async Task<List<GameVideoModel>> GetUploadedGameVideos(uint seasonID, uint leagueID, uint teamID, bool useCache = false)
        {
            if (UseLegacyAPI) return await base.GetUploadedGameVideos(seasonID, leagueID, teamID, useCache);

            // Uses the same endpoint as GetGames but sets only the fourth flag, and maps the
            // results to game video models.
            return (await _videoExpressApi.GetGames(leagueID, seasonID, teamID, false, false, false, true, false)).ToGameVideoModels(_timeZoneService.DisplayTimeZone);
        }

        public override async Task<List<VideoModel>> GetFilmExchangeNonGames()
        {
            if (UseLegacyAPI) return await base.GetFilmExchangeNonGames();
            // Goes through the non-game uploads method, which checks UseLegacyAPI again; that
            // check is false on this path.
            return await GetUploadedNonGameVideos();
        }

        public override async Task<List<VideoModel>> GetUploadedNonGameVideos(bool useCache = false)
        {
            if (UseLegacyAPI) return await base.GetUploadedNonGameVideos(useCache);

            return (await _videoExpressApi.GetNonGameUploads()).ToVideoModels(_timeZoneService.DisplayTimeZone);
        }

        public override async Task<List<GameModel>> GetFilmExchangeGames(uint seasonID, uint leagueID, uint teamID)
        {
            if (UseLegacyAPI) return await base.GetFilmExchangeGames(seasonID, leagueID, teamID);
            // All five flags are false here, so the plain game list is requested.
            return (await _videoExpressApi.GetGames(leagueID, seasonID, teamID, false, false, false, false, false)).ToGameModels(_timeZoneService.DisplayTimeZone);
        }

        public override Task<bool> SendFilmExchangeInviteWithIDs(string toName, string toEmail, List<uint> gameIDs, bool isGameVideo)
        {
            if (UseLegacyAPI) return base.SendFilmExchangeInviteWithIDs(toName, toEmail, gameIDs, isGameVideo);
            return SendFilmExchangeInvite(toName, toEmail, gameIDs, isGameVideo);
        }

        public override Task<bool> SendFilmExchangeInviteWithoutIDs(string toName, string toEmail)
        {
            if (UseLegacyAPI) return base.SendFilmExchangeInviteWithoutIDs(toName, toEmail);
            return SendFilmExchangeInvite(toName, toEmail, new List<uint>(), false);
        }

        /// <summary>
        /// Shared by both public invite methods. The sport sent is the one in user preferences at
        /// call time, and an empty id list is sent when no games are given.
        /// </summary>
        private async Task<bool> SendFilmExchangeInvite(string toName, string toEmail, List<uint> gameIDs, bool isGameVideo)
        {
            try
            {
                await _videoExpressApi.CreateFilmExchangeInvite(new CreateFilmExchangeInvite { ToName = toName, ToEmail = toEmail, GameIds = gameIDs, IsGameVideo = isGameVideo, SportId = (uint)_userPreferences.Sport });
                return true;
            }
            catch (Exception)
            {
                // Any exception becomes false, so callers cannot tell a network failure from a
                // rejected invite.
                return false;
            }
        }

        public override async Task<bool> CheckFilmExchangeInvite(string accessCode)
        {
            if (UseLegacyAPI) return await base.CheckFilmExchangeInvite(accessCode);

            try
            {
                // The code counts as usable only when the invite exists and has not been
                // activated; an activated invite returns false.
                return !(await _videoExpressApi.GetFilmExchangeInvite(accessCode)).Activated;
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                // A 404 means no invite has that code and is reported as false; other API errors
                // propagate to the caller.
                return false;
            }
        }

        public override async Task<List<LeagueModel>> GetFilmExchangeLeagues(string accessCode)
        {
            if (UseLegacyAPI) return await base.GetFilmExchangeLeagues(accessCode);
            return (await _videoExpressApi.GetFilmExchangeLeagues(accessCode)).ToLeagueModels();
        }

        public override async Task<List<TeamModel>> GetFilmExchangeTeams(string accessCode, uint leagueID)
        {
            if (UseLegacyAPI) return await base.GetFilmExchangeTeams(accessCode, leagueID);
            return (await _videoExpressApi.GetFilmExchangeTeams(accessCode, leagueID)).ToTeamModels();
        }

        public override async Task<string> CreateFilmExchangeAccount(string firstName, string lastName, string email, uint teamID, string title, string phone, string accessCode)
        {
            if (UseLegacyAPI) return await base.CreateFilmExchangeAccount(firstName, lastName, email, teamID, title, phone, accessCode);

            try
            {
                await _videoExpressApi.CreateFilmExchangeAccount(new CreateFilmExchangeAccount
                {
                    AccessCode = accessCode,
                    TeamId = teamID,
                    Title = title,
                    FirstName = firstName,
                    LastName = lastName,
                    Email = email,
                    Phone = phone,
                });
                // Null signals success, so callers tell success from failure by whether a message
                // comes back.
                return null; //success
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.BadRequest)
            {
                // A 400 response body is read as problem details, and its Detail text is returned
                // as the error message; other status codes propagate.
                var problemDetails = await e.GetContentAsAsync<ProblemDetails>();
                return problemDetails.Detail;
            }
        }

        public override async Task<bool> LinkFilmExchangeInviteToMyAccount(string accessCode)
        {
            if (UseLegacyAPI) return await base.LinkFilmExchangeInviteToMyAccount(accessCode);

            try
            {
                await _videoExpressApi.LinkFilmExchangeInvite(new LinkFilmExchangeInviteRequest { AccessCode = accessCode });
                return true;
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.BadRequest)
            {
                // A 400 is reported as false; other failures propagate.
                return false;
            }
        }
        #endregion Team manager options

        #region Coach options
        public override async Task<List<GameRawVideoModel>> GetGameRawVideos(int gameID)
        {
            if (UseLegacyAPI) return await base.GetGameRawVideos(gameID);
            // Raw uploads are mapped with the display time zone, while raw files in the next
            // method are mapped without one.
            return (await _videoExpressApi.GetGameRawUploads((uint)gameID)).ToGameRawVideoModels(_timeZoneService.DisplayTimeZone);
        }

        public override async Task<List<GameRawVideoFileModel>> GetGameRawVideoFiles(int gameID)
        {
            if (UseLegacyAPI) return await base.GetGameRawVideoFiles(gameID);
            return (await _videoExpressApi.GetGameRawVideoFiles((uint)gameID)).ToGameRawVideoFileModels();
        }
        #endregion Coach options

        /// <summary>
        /// The struct overrides neither Equals nor GetHashCode, so dictionary lookups use the
        /// runtime's default value equality over its three fields.
        /// </summary>
        private struct GetTeamsCacheKey
        {
            public GetTeamsCacheKey(uint leagueId, uint seasonId, bool forDownload)
            {
                LeagueID = leagueId;
                SeasonID = seasonId;
                ForDownload = forDownload;
            }

            public uint LeagueID { get; }
            public uint SeasonID { get; }
            public bool ForDownload { get; }
        }
    }
}
