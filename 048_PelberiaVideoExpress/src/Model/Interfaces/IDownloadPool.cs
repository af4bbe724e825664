using Pelberia.VideoExpress.Services;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Interface to manage requests to download.
	/// <para>Client must wait to lock before downloading</para>
	/// </summary>
	public interface IDownloadPool
	{
		/// <summary>
		/// Requests a lock to start downloading.
		/// <para>The routine that calls this method must await it.</para>
		/// </summary>
		/// <param name="file">A representation of a file to download in parts</param>
		Task<IDownloadLock> Wait(IDownloadRange file);
	}
}
