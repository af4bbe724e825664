using Pelberia.VideoExpress.Model.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
	/// <summary>
	/// Handles managing download objects.
	/// </summary>
	public interface IDownloadDataService
	{
		/// <summary>
		/// Creates a downloadjob in the downloads directory with a reference to type, gameID and uploadJobID
		/// </summary>
		/// <param name="type"></param>
		/// <param name="gameID"></param>
		/// <param name="uploadJobID"></param>
		/// <returns>Download job identifier</returns>
		Task<int> Create(Pelberia.VideoExpress.Model.Models.DownloadType type, int gameID, int? uploadJobID);

		/// <summary>
		/// Creates a downloadjob in the downloads directory with a reference to type, gameID and uploaJobID
		/// </summary>
		/// <param name="type"></param>
		/// <param name="gameID"></param>
		/// <param name="profile"></param>
		/// <returns>Download job identifier</returns>
		Task<int> Create(Pelberia.VideoExpress.Model.Models.DownloadType type, int gameID, string profile);

		/// <summary>
		/// Delete's Directory for download job
		/// </summary>
		/// <param name="downloadJobID">Download job</param>
		/// <returns>True if successful, False if there was a problem deleting</returns>
		Task<bool> Delete(int downloadJobID);

		/// <summary>
		/// Updates database with percent, completion and mbps
		/// </summary>
		/// <param name="downloadJobID">Download job</param>
		/// <param name="percent">Percent to be written to the database for the downloadjob</param>
		/// <param name="complete">Completed status to be written to the database for the downloadjob</param>
		/// <param name="mbps">Mbps to be written to the databse for the downloadjob</param>
		/// <returns>True if successful, False if there was a problem updating</returns>
		Task<bool> Update(int downloadJobID, int percent, bool complete, double mbps);

		/// <summary>
		/// Get the downloaded config for a download job
		/// </summary>
		/// <param name="downloadJobID">Downloadjob</param>
		/// <returns></returns>
		Task<List<Pelberia.VideoExpress.Model.Models.DownloadConfiguration>> GetConfig(int? downloadJobID = null);

		/// <summary>
		/// Creates download status for the download job
		/// </summary>
		/// <param name="gameID"></param>
		/// <param name="downloadJobID"></param>
		/// <returns></returns>
		Task<Pelberia.VideoExpress.Model.Models.DownloadStatus> GetStatus(int gameID, int downloadJobID);


		/// <summary>
		/// Lists the files to download for a configuration.
		/// </summary>
		Task<List<Pelberia.VideoExpress.Model.Models.DownloadFile>> GetFiles(Pelberia.VideoExpress.Model.Models.DownloadConfiguration config);
	}
}
