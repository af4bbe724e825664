using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;

namespace Pelberia.Baseball.VideoPlayer.VideoPlayer
{
    /// <summary>
    /// The video cache folder of the configuration: its size, the free space of its disk, and the
    /// cleanups the cache dialog and app close ask for. One cleanup runs at a time.
    /// </summary>
    public sealed class VideoCacheManagement : IVideoFolderManagement
    {
        private readonly IVideoConfigurationProvider _configuration;
        private Task _removal = Task.CompletedTask;

        public VideoCacheManagement(IVideoConfigurationProvider configuration)
        {
            _configuration = configuration;
        }

        /// <summary>Above this size (5 GB) the cache is over its limit.</summary>
        public long LowLimitCache => 5L * 1024 * 1024 * 1024;

        public string FolderPath => _configuration.VideoCacheFolder;

        public DeleteVideoCacheMode CurrentlyRunningCleanupMode { get; private set; }

        public Task<long> GetVideoFolderSizeAsync(CancellationToken cancellation = default) =>
            Task.Run(() => Files().Sum(f => { cancellation.ThrowIfCancellationRequested(); return f.Length; }), cancellation);

        public Task<long> GetDiskInfoFreeSpaceAsync() =>
            Task.Run(() => new DriveInfo(Path.GetPathRoot(Path.GetFullPath(FolderPath))).AvailableFreeSpace);

        public Task DeleteVideoFilesAsync(DeleteVideoCacheMode type)
        {
            lock (this)
            {
                if (CurrentlyRunningCleanupMode != DeleteVideoCacheMode.None)
                    return _removal;
                CurrentlyRunningCleanupMode = type;
                return _removal = Task.Run(() => Delete(type)).ContinueWith(t =>
                {
                    CurrentlyRunningCleanupMode = DeleteVideoCacheMode.None;
                    t.GetAwaiter().GetResult();
                });
            }
        }

        public Task AwaitRemovalAsync() => _removal;

        private FileInfo[] Files() =>
            Directory.Exists(FolderPath) ? new DirectoryInfo(FolderPath).GetFiles("*", SearchOption.AllDirectories) : [];

        private void Delete(DeleteVideoCacheMode type)
        {
            if (type == DeleteVideoCacheMode.UseLowLimit)
            {
                // The oldest files go first, until the cache is back under its limit.
                var files = Files().OrderBy(f => f.LastWriteTimeUtc).ToList();
                var size = files.Sum(f => f.Length);
                foreach (var file in files.TakeWhile(_ => size > LowLimitCache))
                {
                    size -= file.Length;
                    file.Delete();
                }
                return;
            }

            foreach (var file in Files())
                file.Delete();
            if (type != DeleteVideoCacheMode.Files && Directory.Exists(FolderPath))
                foreach (var dir in Directory.GetDirectories(FolderPath))
                    Directory.Delete(dir, true);
        }
    }
}
