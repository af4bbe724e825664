using System;
using System.Collections.Generic;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Tracks upload speed by bytes read into an queue of histories.
	/// </summary>
	public interface IUploadSpeedTracker
	{
		/// <summary>
		/// Calculates the average Mbps across all of the upload queues.
		/// </summary>
		/// <returns>Average megabytes per second across all queued upload speeds.</returns>
		double GetOverallSpeed();
		/// <summary>
		/// Calculates the average Mbps across the last interval seconds.
		/// </summary>
		/// <returns>Average megabytes per second from the last interval timespan.</returns>
		double GetIntervalSpeed();
		/// <summary>
		/// Returns a readonly collection of entries, where each entry is the bytes per second transferred. 
		/// </summary>
		/// <returns>Collection of upload speeds.</returns>
		IEnumerable<long> GetValues();
		/// <summary>
		/// Adds some logging bytes to the upload speed tracker. 
		/// </summary>
		/// <param name="bytes">Number of bytes read.</param>
		/// <param name="isError">True if there was an error during the upload attempt.</param>
		void Add(long bytes, bool isError);
		/// <summary>
		/// Adds some logging bytes to the upload speed tracker. 
		/// </summary>
		/// <param name="bytes">Number of bytes read.</param>
		/// <param name="isError">True if there was an error during the upload attempt.</param>
		/// <param name="time">Override the start time.</param>
		void Add(long bytes, bool isError, DateTime time);
		/// <summary>
		/// End our current upload queue.
		/// </summary>
		void Finish();
	}
}
