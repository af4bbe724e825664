/*
 * Declares an analyzer that asynchronously returns an IMediaInfo for a given file path, with
 * FFToolPath exposed as a settable string.
 */
using Pelberia.Client.Media.Core.Utilities.VideoInfo;
using System.Threading.Tasks;

namespace Pelberia.Client.Media.Core.Utilities
{
    public interface IMediaFileAnalyzer
    {
        string FFToolPath { get; set; }

        Task<IMediaInfo> GetMediaInfo(string filePath);
    }
}
