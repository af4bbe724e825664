using System;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Represents a lock to download
	/// </summary>
	public interface IDownloadLock : IDisposable
	{
		/// <summary>
		/// Value representing whether we were successfully locked to download
		/// </summary>
		bool Failed { get; }
	}
}
