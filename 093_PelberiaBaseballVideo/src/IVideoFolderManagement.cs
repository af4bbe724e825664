/*
 * Declares management of the video cache folder: reporting folder size and free disk space,
 * deleting cached files by mode, and awaiting a removal in progress.
 */
using System.Threading;
using System.Threading.Tasks;


namespace Pelberia.Baseball.Video
{
    public interface IVideoFolderManagement
    {
        long LowLimitCache { get; }
        string FolderPath { get;  }
        DeleteVideoCacheMode CurrentlyRunningCleanupMode { get; }
        Task<long> GetVideoFolderSizeAsync(CancellationToken cancellation = default(CancellationToken));
        Task<long> GetDiskInfoFreeSpaceAsync();
        Task DeleteVideoFilesAsync(DeleteVideoCacheMode type);
        Task AwaitRemovalAsync();
    }
}
