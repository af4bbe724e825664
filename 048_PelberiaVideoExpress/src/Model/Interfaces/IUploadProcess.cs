using Pelberia.VideoExpress.Model.Models;
using System;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Interface to upload files for a job.
	/// </summary>
	public interface IUploadProcess
	{
		/// <summary>
		/// Processes upload for a job.
		/// </summary>
		/// <param name="job">Upload job to process.</param>
		/// <param name="onUploadProgressUpdated">Callback for when the upload process has an update.</param>
		Task<bool> Upload(UploadJob job, Action<UploadProgressArgs> onUploadProgressUpdated);
	}
}
