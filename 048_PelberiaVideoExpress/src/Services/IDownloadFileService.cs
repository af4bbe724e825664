using Pelberia.VideoExpress.Model.Interfaces;
using System;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
	/// <summary>
	/// Responsible for downloading another file.
	/// </summary>
	public interface IDownloadFileService
	{
		/// <summary>
		/// When the file is complete and returns a model of the file being downloaded
		/// </summary>
		event EventHandler<IDownloadRange> FileComplete;
		/// <summary>
		/// Raw file download routine, should be concurrency safe.
		/// </summary>
		/// <param name="file">File download model</param>
		Task Download(IDownloadRange file);
		/// <summary>
		/// Sends a web request for the file headers to this download file service
		/// </summary>
		/// <param name="url">URL for the file links</param>
		/// <param name="fileName">Name of the file being sent</param>
		/// <param name="downloadJobID">download job id number</param>
		/// <returns></returns>
		Task<long> GetSize(string url, string fileName, int downloadJobID);
	}
}
