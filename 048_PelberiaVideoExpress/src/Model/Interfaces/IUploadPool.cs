using Pelberia.VideoExpress.Model.Models;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Interface to manage requests to upload and a maximum number of concurrent uploads.
	/// <para>Client must wait to lock before uploading</para>
	/// </summary>
	public interface IUploadPool
	{
		/// <summary>
		/// Method awaited to wait for all parts to exit all awaited steps.
		/// </summary>
		/// <param name="file">Special class to use as a representation of a file to upload in parts</param>
		Task WaitForIdle(UploadFileJob file);

		/// <summary>
		/// Method awaited to wait for all incomplete parts to finish uploading.
		/// </summary>
		/// <param name="file">Special class to use as a representation of a file to upload in parts</param>
		Task WaitForTasks(UploadFileJob file);

		/// <summary>
		/// Requests a lock to start reading.
		/// <para>The routine that calls this method must await it.</para>
		/// </summary>
		/// <param name="file">Special class to use as a representation of a file to upload in parts</param>
		/// <param name="part">Part object from Special class to use as a representation of a file to upload in parts</param>
		Task<IUploadLock> WaitToRead(UploadFileJob file, UploadFilePart part);

		/// <summary>
		/// Requests a lock to start uploading.
		/// <para>The routine that calls this method must await it.</para>
		/// </summary>
		/// <param name="file">Special class to use as a representation of a file to upload in parts</param>
		/// <param name="part">Part object from Special class to use as a representation of a file to upload in parts</param>
		Task<IUploadLock> WaitToUpload(UploadFileJob file, UploadFilePart part);

		/// <summary>
		/// True if the requests is at equal or more than the maximum number of requests.
		/// </summary>
		bool MaxUploads { get; }
	}
}
