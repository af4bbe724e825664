using Serilog.Events;
using System;
using System.Text;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Responsible for all configuration data for the application. 
	/// <para>This data may be able to be overridden by end users or by methods within the application depending on the value.</para>
	/// <para>The provided values are meant to be static and immutable.</para>
	/// </summary>
	public interface IConfigurationService
	{
		/// <summary>
		/// Display version for the app
		/// </summary>
		string AppVersion { get; }
		/// <summary>
		/// Gets a value representing the CI build version.
		/// </summary>
		string BuildVersion { get; }
		/// <summary>
		/// Gets a value representing the CI build app version.
		/// </summary>
		string BuildAppVersion { get; }
		/// <summary>
		/// URL to call Main API services.
		/// </summary>
		string MainAPIUrl { get; }
		/// <summary>
		/// URL to call VideoExpress api.
		/// </summary>
		string VideoExpressAPIUrl { get; }
		/// <summary>
		/// Path for VideoExpress api.
		/// </summary>
		string VideoExpressAPIPath { get; }
		/// <summary>
		/// Path for upload chunk api. Casting chunk files.
		/// </summary>
		string ChunkUploadAPIPath { get; }
		/// <summary>
		/// Path for download chunk api. Get chunk files.
		/// </summary>
		string ChunkDownloadAPIPath { get; }
		/// <summary>
		/// URL to VideoExpress legacy api.
		/// <para>Handles most methods that used to be in the client before we moved to Web Services.</para>
		/// </summary>
		string VideoExpressClientUrl { get; }
		/// <summary>
		/// URL to Upload legacy api.
		/// </summary>
		string UploadClientUrl { get; }

		/// <summary>
		/// True if we should use the legacy VideoExpress Client web methods.
		/// </summary>
		bool UseVideoExpressClient { get; }

		/// <summary>
		/// True if we should use https in the storage api client.
		/// </summary>
		bool StorageHttps { get; }
		/// <summary>
		/// Salt to use for transfer encryption.
		/// </summary>
		string TransferSalt { get; }
		/// <summary>
		/// Key to use for transfer encryption.
		/// </summary>
		string TransferKey { get; }

		/// <summary>
		/// Directory to hold all videoexpress files.
		/// </summary>
		string VideoExpressRootDirectory { get; }

		/// <summary>
		/// Directory to hold all upload files.
		/// </summary>
		string VideoExpressUploadDirectory { get; }

		/// <summary>
		/// Directory to hold all download files.
		/// </summary>
		string VideoExpressDownloadDirectory { get; }

		/// <summary>
		/// Timeout to wait for a response before checking if we should continue waiting or treating it as a timeout.
		/// <para>The timeout is used to ensure service requests don't take too long, chunk sizes should factor into this setting.</para>
		/// </summary>
		int UploadChunkTimeout { get; }

		/// <summary>
		/// Size of each chunk to send to the service.
		/// <para>Timeout duration factors into this setting.  More bytes sent at a time using a shorter timeout could potentually cause timeouts to occur more often.</para>
		/// </summary>
		int UploadChunkSize { get; }

		/// <summary>
		/// Maximum number of threads using CPU time as they are processed.
		/// </summary>
		int UploadMaxThreads { get; }

		/// <summary>
		/// Maximum number of parts that can select a part to read.
		/// </summary>
		int UploadMaxReaders { get; }

		/// <summary>
		/// We should compute hashes.
		/// </summary>
		bool UploadComputeHash { get; }

		/// <summary>
		/// Size of each chunk to send to the service
		/// </summary>
		int DownloadChunkSize { get; }

		/// <summary>
		/// Size of each read buffer
		/// </summary>
		int DownloadWriteSize { get; }

		/// <summary>
		/// Maximum number of downloads.
		/// </summary>
		int DownloadMaxFiles { get; }

		/// <summary>
		/// Maximum number of threads used concurrently.
		/// </summary>
		int DownloadMaxThreads { get; }

		/// <summary>
		/// Timeout used to wait for a chunk to download.
		/// </summary>
		int DownloadReadTimeout { get; }

		/// <summary>
		/// Resume any partially downloaded chunks.
		/// </summary>
		bool DownloadResumeChunks { get; }

		/// <summary>
		/// We should compute hashes.
		/// </summary>
		bool DownloadComputeHash { get; }
		/// <summary>
		/// The maximum time that resolved urls remain valid.
		/// </summary>
		TimeSpan DownloadResolvedUrlMaxAge { get; }

		//How often we calculate the upload speed. faster = more previous speeds available to display. 
		//Be sure to set the ShowValues flag for ProgressTracker's Speed PolyLine in the MainWindow.xaml so we can see those values
		//If the SpeedUpdateInterval is slower than this value, we will only see what this is set to. 
		//This values affects performance as well because we are checking the progress tracker more often to see speed.
		TimeSpan UploadSpeedTrackingInterval { get; }

		/// <summary>
		/// We check for progress updates until the timespan has elapsed or we we reach the upload speed tracking interval.
		/// This will cause the upload speed TEXT, (not the graph) to update more frequently.
		/// </summary>
		TimeSpan UploadSpeedUpdateInterval { get; }

		/// <summary>
		/// The frequency of updating the upload view status text. Does not affect speed or graph, just the update status.
		/// </summary>
		TimeSpan UploadStatusUpdateInterval { get; }

		/// <summary>
		/// Should log management thread ids.
		/// </summary>
		bool LogThreadId { get; }

		/// <summary>
		/// Value representing what level of logging to log at when we log to Logstash
		/// </summary>
		LogEventLevel? LogstashLogEventLevel { get; }
		/// <summary>
		/// Appdata (Windows) path to save logs to.
		/// </summary>
		string LogPath { get; }
		/// <summary>
		/// Logs to log
		/// </summary>
		StringBuilder Log { get; }
		/// <summary>
		/// Appdata (Windows) path to save user preferences to.
		/// </summary>
		string PreferencesPath { get; }

		/// <summary>
		/// Identity Server authority URL.
		/// </summary>
		string IdentityServerAuthorityUrl { get; }

		/// <summary>
		/// Logstash target.
		/// </summary>
		string Logstash { get; }
	}
}
