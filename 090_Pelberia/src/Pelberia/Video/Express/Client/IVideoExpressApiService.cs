/*
 * Declares a Refit client for a video service's REST API, where Refit builds the HTTP calls from
 * the route and header attributes. Calls come in groups: league setup and customer lookups,
 * downloads, film-exchange invites, games, and uploads with their files. A method parameter whose
 * name matches a braced route segment fills that segment; other simple parameters go into the
 * query string; complex request objects on POST and PATCH go into the body. A CancellationToken
 * parameter only cancels the call and is never sent.
 */
namespace Pelberia.Video.Express.Client
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Refit;
    using Pelberia.Video.Express.Models;

    /// <summary>
    /// The bare Bearer scheme applies to every method unless a method redefines Authorization; the
    /// token value has to be supplied when the client is built.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IVideoExpressApiService
    {
        #region League framework

        [Get("/api/seasons")]
        Task<List<SeasonLeague>> GetSeasons(uint sportTypeId, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/teams")]
        Task<List<Team>> GetTeams(uint leagueId, uint seasonId, bool forDownload, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/customer/config")]
        Task<CustomerConfig> GetConfig(CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/customer")]
        Task<Customer> GetMe(CancellationToken cancellationToken = default(CancellationToken));

        #endregion

        #region Downloads

        [Post("/api/downloads")]
        Task<Download> CreateDownload(CreateDownload request, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/downloads")]
        Task<List<Download>> GetDownloads(CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/downloads/{downloadId}")]
        Task<Download> GetDownload(uint downloadId, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/downloads/{downloadId}/files")]
        Task<List<DownloadFile>> GetDownloadFiles(uint downloadId, CancellationToken cancellationToken = default(CancellationToken));

        [Patch("/api/downloads/{downloadId}")]
        Task UpdateDownload(uint downloadId, UpdateDownload request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Takes no body; only the id in the route tells the server which download to act on.
        /// </summary>
        [Post("/api/downloads/{downloadId}/update-status")]
        Task<DownloadStatusUpdate> UpdateDownloadStatus(uint downloadId, CancellationToken cancellationToken = default(CancellationToken));

        [Delete("/api/downloads/{downloadId}")]
        Task DeleteDownload(uint downloadId, CancellationToken cancellationToken = default(CancellationToken));

        #endregion

        #region Film Exchange

        [Post("/api/film-exchange/invite")]
        Task<FilmExchangeInvite> CreateFilmExchangeInvite(CreateFilmExchangeInvite request, CancellationToken cancellationToken = default(CancellationToken));

        [Post("/api/film-exchange/link")]
        Task LinkFilmExchangeInvite(LinkFilmExchangeInviteRequest request, CancellationToken cancellationToken = default(CancellationToken));

        [Post("/api/film-exchange/activate/account")]
        [Headers("Authorization:")]
        Task CreateFilmExchangeAccount(CreateFilmExchangeAccount request, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/film-exchange/activate/invite")]
        [Headers("Authorization:")]
        Task<FilmExchangeInvite> GetFilmExchangeInvite(string accessCode, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/film-exchange/activate/leagues")]
        [Headers("Authorization:")]
        Task<List<League>> GetFilmExchangeLeagues(string accessCode, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/film-exchange/activate/teams")]
        [Headers("Authorization:")]
        Task<List<Team>> GetFilmExchangeTeams(string accessCode, uint leagueId, CancellationToken cancellationToken = default(CancellationToken));
        #endregion

        #region Games
        [Get("/api/games")]
        Task<List<Game>> GetGames(uint leagueId, uint seasonId, uint teamId, bool includeAngleUploadProgress = false, bool includeAngleUploadProgressFromLinkedGames = false, bool includeGameTrackerWorkflowFlags = false, bool includeBoxScoreUploadJobIds = false, bool includeAngleUploadProgressFromEncodedVideo = false, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/games/{gameId}/raw-uploads")]
        Task<List<GameRawUpload>> GetGameRawUploads(uint gameId, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/games/{gameId}/raw-video-files")]
        Task<List<GameRawVideoFile>> GetGameRawVideoFiles(uint gameId, CancellationToken cancellationToken = default(CancellationToken));

        #endregion

        #region Uploads

        [Post("/api/uploads")]
        Task<Upload> CreateUpload(CreateUpload request, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/uploads")]
        Task<List<Upload>> GetUploads(CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/uploads/{uploadId}")]
        Task<Upload> GetUpload(uint uploadId, CancellationToken cancellationToken = default(CancellationToken));

        [Patch("/api/uploads/{uploadId}")]
        Task UpdateUpload(uint uploadId, UpdateUpload upload, CancellationToken cancellationToken = default(CancellationToken));

        [Delete("/api/uploads/{uploadId}")]
        Task DeleteUpload(uint uploadId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This route sits beside /api/uploads/{uploadId}; a request to /api/uploads/files is
        /// matched by this method, not by GetUpload. The list is passed as one query parameter, and
        /// its format comes from Refit's collection settings.
        /// </summary>
        [Get("/api/uploads/files")]
        Task<List<UploadJobFile>> GetUploadJobsFiles(List<uint> uploadJobsIds, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/uploads/non-game")]
        Task<List<NonGameUpload>> GetNonGameUploads(CancellationToken cancellationToken = default(CancellationToken));

        [Post("/api/uploads/{uploadId}/files")]
        Task<UploadFile> CreateUploadFile(uint uploadId, CreateUploadFile file, CancellationToken cancellationToken = default(CancellationToken));

        [Get("/api/uploads/{uploadId}/files")]
        Task<List<UploadFile>> GetUploadFiles(uint uploadId, CancellationToken cancellationToken = default(CancellationToken));

        [Patch("/api/uploads/{uploadId}/files/{uploadFileId}")]
        Task UpdateUploadFile(uint uploadId, uint uploadFileId, UpdateUploadFile file, CancellationToken cancellationToken = default(CancellationToken));

        #endregion
    }
}
