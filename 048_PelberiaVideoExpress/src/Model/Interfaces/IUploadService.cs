using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Handles all uploads and their processes.
	/// </summary>
	public interface IUploadService
	{
		/// <summary>
		/// Occurs when upload states change.
		/// </summary>
		event EventHandler UploadsChanged;
		/// <summary>
		/// Occurs when the upload progress changes.
		/// </summary>
		event EventHandler<UploadProgressArgs> UploadProgressChanged;
		/// <summary>
		/// Occurs when the upload rip progress changes.
		/// </summary>
		event EventHandler<RipProgressArgs> RipProgressChanged;

		/// <summary>
		/// Creates an upload for files.
		/// </summary>
		/// <param name="uploadConfiguration">Upload configuration for this upload.</param>
		Task<bool> CreateUpload(UploadConfigurationBase uploadConfiguration);

		/// <summary>
		/// Cancels an upload.
		/// </summary>
		/// <param name="uploadJobID">Upload job to cancel.</param>
		Task<bool> CancelUpload(int uploadJobID);

		/// <summary>
		/// Gets an UploadJob from an item and a list of files to continue uploading the job.
		/// </summary>
		/// <param name="uploadItem">Item to resume uploading.</param>
		/// <param name="files">Files to resume.</param>
		/// <returns>Upload job to continue.</returns>
		UploadJob ContinueUpload(UploadItem uploadItem, UploadFileDTO[] files);

		/// <summary>
		/// Remove or continue uploads that exist in the upload directory.
		/// </summary>
		/// <param name="exceptIDs">Uploads to keep in the upload directory.</param>
		/// <returns>True when</returns>
		bool CleanUpUploads(List<int> exceptIDs);

		/// <summary>
		/// Pause all uploads.
		/// </summary>
		void Pause();

		/// <summary>
		/// True if the upload is complete.
		/// </summary>
		/// <param name="uploadJobID">Upload to check status.</param>
		bool IsRipComplete(int uploadJobID);

		/// <summary>
		/// True if the folder path is a valid rip destination.
		/// </summary>
		bool IsValidRipDirectory(string dir);

		/// <summary>
		/// True if the user has not initalized the rip directory from disk.
		/// </summary>
		bool CanChangeRipDirectory();

		/// <summary>
		/// Create's a listener so if the file doesn't exist yet, we get notified when it does.
		/// </summary>
		/// <param name="originalFilePathByFileJob"></param>
		/// <param name="fileBecameAvailableCallback"></param>
		/// <returns></returns>
		Task ListenForOriginalFiles(IReadOnlyDictionary<UploadFileJob, string> originalFilePathByFileJob, Action<string> fileBecameAvailableCallback);
	}
}
