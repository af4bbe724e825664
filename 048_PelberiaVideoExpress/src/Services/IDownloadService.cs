using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Generic;

namespace Pelberia.VideoExpress.Services
{
	/// <summary>
	/// Service responsible for managing driving downloads through the download model.
	/// <para>End users will not typically download files through their browser because they lack a translation layer to allow us to forget our stored chunks upon completion.</para>
	/// </summary>
	public interface IDownloadService
	{
		/// <summary>
		/// Occurs when a download has had a change to it at the model level (pause, complete, fail)
		/// </summary>
		event EventHandler DownloadChanged;

		/// <summary>
		/// Occurs when a download has an error
		/// </summary>
		event EventHandler<DownloadError> DownloadError;

		/// <summary>
		/// Occurs when a download has a progress change
		/// </summary>
		event EventHandler ProgressChanged;

		/// <summary>
		/// Downloads all files obtainable by this download configuration.
		/// </summary>
		/// <param name="download">File request object to download all files for and assist in managing pausing/cancelling/resuming states.</param>
		void Download(DownloadConfiguration download);

		/// <summary>
		/// Cancels download IDs
		/// </summary>
		/// <param name="downloadJobID">Download job </param>
		void Cancel(IEnumerable<int> downloadJobID);

		/// <summary>
		/// Pauses current downloading job
		/// </summary>
		void Pause();

		/// <summary>
		/// Resumes downloads
		/// </summary>
		void Resume();

		/// <summary>
		/// Reorders the priority of downaload to download first
		/// </summary>
		/// <param name="downloadJobIDs">Download job IDs</param>
		void Reorder(IEnumerable<int> downloadJobIDs);
		
		/// <summary>
		/// Progress for each download, keyed by download job ID.
		/// </summary>
		Dictionary<int, DownloadProgress> GetProgress();
	}
}
