using System;
using System.IO;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Handles raw data stream from a Web Response.
	/// </summary>
	public interface IWebStream : IDisposable
	{
		/// <summary>
		/// Open a read only raw stream.
		/// </summary>
		Task<Stream> Open();
		/// <summary>
		/// Known Hash of the stream.
		/// </summary>
		string Hash { get; }
		/// <summary>
		/// Url Response from the request.
		/// </summary>
		Uri ResponseUri { get; }
	}
}
