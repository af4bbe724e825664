/*
 * Deletes old files from the media caches on a daily timer, using the cache-age setting from the
 * user options, and reports how much disk space a cleanup would free. Setup watches for option
 * changes and restarts the timer when the age setting changes. Each tick reads the setting again
 * and runs CleanUpCache. GetFilesToDelete collects aged files from the cache, image and temp
 * folders through GetFiles and separates out those matching keep-available-offline patterns. Only
 * the remaining files are deleted, after which empty folders under the video cache are removed and
 * the local cache locator state is invalidated.
 */
using Pelberia.Editor.Infrastructure.Events;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Pelberia.Editor.Infrastructure;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services
{
    public class MediaCacheCleanupService : BaseCleanupService, IMediaCacheCleanupService
    {
        private readonly IEventManager _eventManager;
        private readonly IStorageLocator _storageLocator;
        private readonly IUserConfigurationService _userConfigurationService;
        private readonly IFileSystemHelper _fileSystemHelper;
        private readonly IEditAvailableOfflineService _editAvailableOfflineService;
        private readonly IHyperManagerService _hyperManagerService;
        /// <summary>
        /// Holds the current daily timer so ResetTimer can dispose it before starting a new one.
        /// </summary>
        private IDisposable _timerSubscription;

        /// <summary>
        /// Starts as null, so the first options event carrying any non-null period starts the
        /// timer.
        /// </summary>
        private int? _oldCleanUpPeriod = null;

        public MediaCacheCleanupService(
            IEventManager eventManager,
            IStorageLocator storageLocator,
            IUserConfigurationService userConfigurationService,
            IFileSystemHelper fileSystemHelper,
            IEditAvailableOfflineService editAvailableOfflineService,
            IHyperManagerService hyperManagerService)
        {
            _eventManager = eventManager;
            _storageLocator = storageLocator;
            _userConfigurationService = userConfigurationService;
            _fileSystemHelper = fileSystemHelper;
            _editAvailableOfflineService = editAvailableOfflineService;
            _hyperManagerService = hyperManagerService;
        }

        public void Setup()
        {
            // ResetTimer is called only from this handler, so no cleanup timer runs until an
            // options change event arrives.
            _eventManager.GetEvent<ApplicationOptionsChangedEvent>().Subscribe(_ =>
            {
                var newCleanUpPeriod = _userConfigurationService.Options?.Current.GeneralOptions.ClearCacheAfterDays;
                if (_oldCleanUpPeriod != newCleanUpPeriod)
                {
                    ResetTimer();
                }

                _oldCleanUpPeriod = newCleanUpPeriod;
            });
        }

        public long? GetAvailableDiskSpace()
        {
            var root = _storageLocator.Root;
            var availableSpace = _fileSystemHelper.GetAvailableFreeSpace(root);
            return availableSpace;
        }

        public GainedSpace GetRegainedDiskSpace(int daysOld)
        {
            var allFiles = GetFilesToDelete(daysOld);
            // Both totals are in bytes. For example, aged files of 100 and 50 bytes, where the
            // 50-byte file matches an offline pattern, give 150 for all files and 100 for allowed
            // files.
            var allFilesSpace = allFiles.AllFiles.Sum(f => f.Length);
            var allowedFilesSpace = allFiles.AllowedFilesOnly.Sum(f => f.Length);
            
            return new GainedSpace(allFilesSpace, allowedFilesSpace);
        }

        private void ResetTimer()
        {
            _timerSubscription?.Dispose();
            // The first tick fires one minute after the reset, then once a day.
            _timerSubscription = Observable.Timer(TimeSpan.FromMinutes(1), TimeSpan.FromDays(1)).Subscribe(_ => OnCleanUpTimerTick());
        }

        internal void OnCleanUpTimerTick()
        {
            var cleanUpPeriod = _userConfigurationService.Options?.Current.GeneralOptions.ClearCacheAfterDays ?? 0;
            // A setting of 0, or missing options, turns off scheduled cleanup. Zero is still
            // accepted by CleanUpCache when it is called directly, where it means every file.
            if (cleanUpPeriod == 0)
            {
                return;
            }

            CleanUpCache(cleanUpPeriod);
        }

        private CacheFileInfo GetFilesToDelete(int daysOld)
        {
            try
            {
                var cleanUpPeriod = TimeSpan.FromDays(daysOld);
                var localCacheDir = _storageLocator.LocalVideoCache;
                var cacheDir = _storageLocator.VideoCache;
                var imageDir = _storageLocator.ImageCache;
                var tempDir = _storageLocator.TempRoot;
                var keepAvailableOfflineMediaPatterns = _editAvailableOfflineService.GetAvailableOfflineMediaPatterns();

                var localCacheDirFiles = GetFiles(localCacheDir, cleanUpPeriod, keepAvailableOfflineMediaPatterns);
                var cacheDirFiles = GetFiles(cacheDir, cleanUpPeriod, keepAvailableOfflineMediaPatterns);
                var imageDirFiles = GetFiles(imageDir, cleanUpPeriod, keepAvailableOfflineMediaPatterns);
                // The temp folder always uses a fixed three-day age, whatever daysOld is.
                var tempDirFiles = GetFiles(tempDir, TimeSpan.FromDays(3), keepAvailableOfflineMediaPatterns);

                // Combine FileInfo arrays into a single array
                var allFiles = localCacheDirFiles.AllFiles.Union(cacheDirFiles.AllFiles).Union(imageDirFiles.AllFiles).Union(tempDirFiles.AllFiles).ToArray();
                var allowedFilesOnly = localCacheDirFiles.AllowedFilesOnly.Union(cacheDirFiles.AllowedFilesOnly).Union(imageDirFiles.AllowedFilesOnly).Union(tempDirFiles.AllowedFilesOnly).ToArray();

                return new CacheFileInfo(allFiles, allowedFilesOnly);
            }
            catch (Exception e)
            {
                // Any failure while collecting files is logged, and empty arrays are returned, so
                // callers see nothing to delete.
                Log.Error(e, "Cache cleanup failed!");
            }
            return new CacheFileInfo(Array.Empty<FileInfo>(), Array.Empty<FileInfo>());
        }

        public void CleanUpCache(int daysOld)
        {
            Log.Information("Cache cleanup started...");
            try
            {
                var filesToDelete = GetFilesToDelete(daysOld);
                var files = filesToDelete.AllowedFilesOnly;
                var cacheDir = _storageLocator.VideoCache;
                // Returning here skips the empty-folder pass, the cache state invalidation and the
                // "finished" log.
                if (!files.Any())
                {
                    return;
                }

                Log.Information("Cache cleanup found {FilesCount} files to delete", files.Length);
                foreach (var file in files)
                {
                    TryDelete(file);
                }

                // Empty folders are looked for only under the video cache. ToArray materializes
                // the lazy query before any folder is deleted.
                var directoriesToDelete = GetEmptyDirectories(cacheDir).ToArray();
                Log.Information("Cache cleanup found {DirsCount} directories to delete", directoriesToDelete.Length);

                // clean up empty folders
                foreach (var dir in directoriesToDelete)
                {
                    TryDelete(dir);
                }
                // Runs after deletions so the cache locator rebuilds its view of what is stored
                // locally.
                _hyperManagerService.InvalidateLocalCacheLocatorState();
            }
            catch (Exception e)
            {
                Log.Error(e, "Cache cleanup failed!");
            }

            Log.Information("Cache cleanup finished");
        }

        private CacheFileInfo GetFiles(string path, TimeSpan cleanUpPeriod, string[] keepAvailableOfflineMediaPatterns)
        {
            if(cleanUpPeriod < TimeSpan.Zero)
            {
                // disabled cleanup
                return new CacheFileInfo(Array.Empty<FileInfo>(), Array.Empty<FileInfo>());
            }
            // A period of zero selects every file regardless of its timestamps.
            bool deleteAll = cleanUpPeriod == TimeSpan.Zero;
            // The cutoff is counted from midnight today. With 7 days, a file qualifies only if
            // both its creation and last access times fall before midnight seven days ago.
            var olderThan = DateTime.Today - cleanUpPeriod;
            var allFiles = _fileSystemHelper.EnumerateFiles(path, "*", SearchOption.AllDirectories).ToArray();
            // The age filter is used twice so that AllFiles keeps the offline-pattern matches
            // while filteredFiles drops them.
            var filesToDelete = allFiles.Where(f => deleteAll || (f.CreationTime < olderThan && f.LastAccessTime < olderThan)).ToArray();
            var filteredFiles = allFiles.Where(f => deleteAll || (f.CreationTime < olderThan && f.LastAccessTime < olderThan)).ToArray();

            if (allFiles.Length > 0)
            {
                // remove files where path contains one of the files in the keepAvailableOfflineMediaPatterns
                var keepFiles = filteredFiles.Where(f => keepAvailableOfflineMediaPatterns.Any(pattern => f.FullName.Contains(pattern, StringComparison.InvariantCultureIgnoreCase))).ToArray();
                filteredFiles = filteredFiles.Except(keepFiles).ToArray();

                if (keepFiles.Length > 0)
                {
                    Log.Debug("Cleaning up '{Path}', found {KeepCount} files marked as keep available offline", path, keepFiles.Length);
                }

                // The Max calls are safe here because this branch runs only when allFiles is
                // non-empty.
                Log.Debug("Cleaning up '{Path}', found {MatchingCount} matching files of {AllFiles} files in total; max CreationTime {MaxCreationTime}, max LastAccessTime {LastAccessTime}",
                    path,
                    filteredFiles.Length,
                    allFiles.Length,
                    allFiles.Max(f => f.CreationTime),
                    allFiles.Max(f => f.LastAccessTime));
            }
            else
            {
                Log.Debug("Cleaning up '{Path}', found no files", path);
            }

            // The first array includes offline-kept files and is used only for space reporting.
            // The second is what CleanUpCache deletes.
            return new CacheFileInfo(filesToDelete, filteredFiles);
        }

        private static IEnumerable<DirectoryInfo> GetEmptyDirectories(string path)
        {
            var di = new DirectoryInfo(path);
            if (!di.Exists) return Array.Empty<DirectoryInfo>();

            // Only folders created more than a day ago are eligible, so newly made folders
            // survive.
            var olderThan = DateTime.Now.AddDays(-1);

            // find empty directories (directories with no files)
            return di.EnumerateDirectories("*", SearchOption.AllDirectories)
                .Where(d => d.CreationTime < olderThan)
                .Where(d => !d.EnumerateFiles("*", SearchOption.AllDirectories).Any()); // Check if directory is empty
        }
    }


    /// <summary>
    /// Holder for files to cleanup
    /// </summary>
    public record CacheFileInfo(FileInfo[] AllFiles, FileInfo[] AllowedFilesOnly);


    /// <summary>
    /// Holder for gained space from cleanup
    /// </summary>
    public record GainedSpace(long AllFilesSpace, long AllowedFilesOnlySpace);
}
