/*
 * Checks that the cache size sums the files in nested folders, and that a Files cleanup empties
 * the files while keeping the folders.
 */
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Baseball.VideoPlayer.VideoPlayer;
using Pelberia.Tests.Baseball;

namespace Pelberia.Tests.BaseballApp;

public class VideoCacheManagementTests
{
    [Fact]
    public async Task The_cache_size_counts_every_cached_file_and_a_files_cleanup_keeps_the_folders()
    {
        // Uses a fresh folder per run, so leftovers cannot change the sizes.
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "game1"));
        // 300 bytes here plus 200 in game1 give the expected 500; the nested file means the size
        // must be counted recursively.
        File.WriteAllBytes(Path.Combine(folder, "a.ts"), new byte[300]);
        File.WriteAllBytes(Path.Combine(folder, "game1", "b.ts"), new byte[200]);
        var cache = new VideoCacheManagement(FakeOf.Create<IVideoConfigurationProvider>(("VideoCacheFolder", folder)));

        Assert.Equal(500, await cache.GetVideoFolderSizeAsync());
        await cache.DeleteVideoFilesAsync(DeleteVideoCacheMode.Files);

        Assert.Equal(0, await cache.GetVideoFolderSizeAsync());
        Assert.True(Directory.Exists(Path.Combine(folder, "game1")));
        // Once the cleanup has been awaited, no cleanup mode is reported as running.
        Assert.Equal(DeleteVideoCacheMode.None, cache.CurrentlyRunningCleanupMode);
    }
}
