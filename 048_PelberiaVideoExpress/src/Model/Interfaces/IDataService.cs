/*
 * Asynchronous contract for fetching upload, download, season, team, game and video lists, and for
 * film exchange invites and accounts; every member returns a Task.
 */
using Pelberia.VideoExpress.Model.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	public interface IDataService
	{
		Task<List<UploadItem>> GetUploadJobs();
		Task<List<UploadFileDTO>> GetUploadFiles(int[] uploadJobIds);
		Task<List<DownloadItemModel>> GetDownloadItems();
		Task<List<SeasonModel>> GetSeasons(bool useCache = false);
		/// <summary>
		/// Season, league and team IDs are uint, so negative values cannot be passed, while game
		/// IDs are int.
		/// </summary>
		Task<List<TeamModel>> GetTeams(uint leagueID, uint seasonID, bool forDownload, bool useCache = false);
		Task<List<GameModel>> GetGames(uint seasonID, uint leagueID, uint teamID, bool useCache = false, bool multiAngle = false, bool linkedGamesVideos = false);
		Task<List<GameModel>> GetGameDetails(int gameID);
		Task<List<GameVideoModel>> GetUploadedGameVideos(uint seasonID, uint leagueID, uint teamID, bool useCache = false);
		Task<List<VideoModel>> GetUploadedNonGameVideos(bool useCache = false);
		Task<List<GameRawVideoModel>> GetGameRawVideos(int gameID);
		Task<List<GameRawVideoFileModel>> GetGameRawVideoFiles(int gameID);
		Task<bool> RemoveNonGameUpload(int gameID, int uploadJobID);

		/// <summary>
		/// Film exchange members are keyed either by access code or by the same uint season, league
		/// and team IDs.
		/// </summary>
		Task<List<GameModel>> GetFilmExchangeGames(uint seasonID, uint leagueID, uint teamID);
		Task<List<VideoModel>> GetFilmExchangeNonGames();
		Task<bool> CheckFilmExchangeInvite(string accessCode);
		Task<bool> LinkFilmExchangeInviteToMyAccount(string accessCode);
		Task<List<LeagueModel>> GetFilmExchangeLeagues(string accessCode);
		Task<List<TeamModel>> GetFilmExchangeTeams(string accessCode, uint leagueID);
		Task<string> CreateFilmExchangeAccount(string firstName, string lastName, string email, uint teamID, string title, string phone, string accessCode);
		/// <summary>
		/// The two invite methods differ only in whether game IDs and isGameVideo are passed.
		/// </summary>
		Task<bool> SendFilmExchangeInviteWithIDs(string toName, string toEmail, List<uint> gameIDs, bool isGameVideo);
		Task<bool> SendFilmExchangeInviteWithoutIDs(string toName, string toEmail);

		/// <summary>
		/// Gives the configuration as a string rather than a typed model.
		/// </summary>
		Task<string> GetServiceConfig();
	}
}
