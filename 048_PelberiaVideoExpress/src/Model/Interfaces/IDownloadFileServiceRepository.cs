using System;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Repository of IDownloadFileService
	/// </summary>
	public interface IDownloadFileServiceRepository
	{
		/// <summary>
		/// This event fires when an IDownload completes downloading all of its files.
		/// </summary>
		event EventHandler<IDownloadRange> FileComplete;
		/// <summary>
		/// Gets an IDownloadFileService object for a DownloadJobID and URI
		/// </summary>
		/// <param name="downloadJobID">Download job identifier</param>
		/// <param name="uri">URI for file link to download</param>
		/// <returns>IDownloadFileService Object</returns>
		IDownloadFileService Get(int downloadJobID, Uri uri);
	}
}
