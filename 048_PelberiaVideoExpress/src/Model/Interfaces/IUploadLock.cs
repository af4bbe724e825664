using System;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Represents a lock to upload
	/// </summary>
	public interface IUploadLock : IDisposable
	{
		/// <summary>
		/// Value representing whether we were successfully locked to upload
		/// </summary>
		bool Failed { get; }
	}
}
