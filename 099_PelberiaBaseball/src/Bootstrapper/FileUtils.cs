using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Bootstrapper;

/// <summary>
/// Disk figures for telemetry: the size of the video cache folder and the free space of its drive, in GB.
/// </summary>
internal static class FileUtils
{
    private const double BytesPerGb = 1024d * 1024d * 1024d;

    public static Task<(double videoCacheGb, double freeDiskGb)> GetVideoCacheDiskUsageGbAsync(string videoCacheFolder)
    {
        return Task.Run(() =>
        {
            var folder = new DirectoryInfo(videoCacheFolder);
            var cacheBytes = folder.Exists ? folder.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0L;
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(videoCacheFolder))!);
            return (cacheBytes / BytesPerGb, drive.AvailableFreeSpace / BytesPerGb);
        });
    }
}
