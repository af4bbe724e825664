/*
 * Sets up cache cleanup and cleans by an age in days. Reports nullable free disk space and the
 * space that cleanup would regain.
 */
namespace Pelberia.Editor.Services;

public interface IMediaCacheCleanupService
{
    void Setup();
    void CleanUpCache(int daysOld);
    long? GetAvailableDiskSpace();
    GainedSpace GetRegainedDiskSpace(int daysOld);
}
