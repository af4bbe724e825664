using Pelberia.VideoExpress.Model.Models;
using System;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Represents a remote file we need to download.
    /// </summary>
    public interface IDownloadRange
    {
        /// <summary>
        /// Gets the object from the query.
        /// </summary>
        DownloadJob Job { get; }
        /// <summary>
        /// Download job identifier
        /// </summary>
        int? JobID { get; }
        /// <summary>
        /// URL of the resource.
        /// </summary>
        string Url { get; }
        /// <summary>
        /// Start of this chunk
        /// </summary>
        long RangeStart { get; }
        /// <summary>
        /// Hhow many bytes to download.
        /// </summary>
        long RangeEnd { get; }
        /// <summary>
        /// Destination of the file.
        /// </summary>
        string LocalName { get; }
        /// <summary>
        /// Pause this chunk's download.
        /// </summary>
        Task Pause();

        /// <summary>
        /// True if pause was called.
        /// </summary>
        bool Paused { get; }
        /// <summary>
        /// True if complete.
        /// </summary>
        bool Cancelled { get; }
        /// <summary>
        /// How many bytes left to download
        /// </summary>
        long BytesLeft { get; }
        /// <summary>
        /// True if this file is downloaded, concatenated and hashed.
        /// </summary>
        bool Complete { get; }
        /// <summary>
        /// Match this chunk's hash to the service's chunk file. Update the DownloadChunk local and service hash columns for the file accordingly.
        /// </summary>
        string Hash { get; set; }
        /// <summary>
        /// Bytes read on disk.
        /// </summary>
        long LocalBytes { get; set; }
        /// <summary>
        /// Bytes of the file we're trying to download and get from the server.
        /// </summary>
        long RemoteBytes { get; }
        /// <summary>
        /// How many bytes have we downloaded from the client's perspective.
        /// </summary>
        long DownloadedBytes { get; }
        /// <summary>
        /// Last time we attempted a read into this pseudo file.
        /// </summary>
        DateTime LastRead { get; set; }
        /// <summary>
        /// Occurs when the file has inidcated it is ready to start or is paused.
        /// </summary>
        event EventHandler PausedChanged;
        /// <summary>
        /// Increment the number of bytes;
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="downloaded"></param>
        /// <param name="ondisk"></param>
        void IncrementBytes(int bytes, bool downloaded = true, bool ondisk = true);
    }
}
