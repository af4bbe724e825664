namespace Pelberia.VideoExpress.Services
{
	/// <summary>
	/// Handles how long we cache resolved urls for certain assets.
	/// </summary>
	public interface IDownloadLocationService
	{
		/// <summary>
		/// True if we can resume downloads.
		/// </summary>
		/// <param name="downloadJobId">Download job to check.</param>
		bool HasLocation(int downloadJobId);

		/// <summary>
		/// Sets location for this download job.
		/// </summary>
		/// <param name="downloadJobId">Download job to check.</param>
		/// <param name="directoryName">Directory to place this download job in relative to the VideoExpress Download directory.</param>
		void SetLocation(int downloadJobId, string directoryName);

		/// <summary>
		/// Gets the relevant location for this download job.
		/// </summary>
		/// <param name="downloadJobId">Download job to check.</param>
		/// <returns>Directory name for this download job.</returns>
		string GetLocation(int downloadJobId);
	}
}
