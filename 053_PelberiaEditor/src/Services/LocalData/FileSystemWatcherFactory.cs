/*
 * Creates file system watchers for callers of IFileSystemWatcherFactory; every overload returns a
 * PollingFileWatcher built from its arguments.
 */
using System;

using Pelberia.Editor.Infrastructure.Services.Syncing;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.Editor.Services.LocalData
{
    public class FileSystemWatcherFactory : IFileSystemWatcherFactory
    {
        #region IFileSystemWatcherFactory implementation

        public IFileSystemWatcher Create(string path, bool includeSubDir, bool watchForChanges)
        {
            // Matches every file through the "*.*" filter and passes both flags on.
            return Create(path, "*.*", includeSubDir, watchForChanges);
        }

        public IFileSystemWatcher Create(string path, string filter, bool includeSubDir = false, bool watchForChanges = true)
        {
            return new PollingFileWatcher(path, filter, includeSubDir, watchForChanges);
        }

        /// <summary>
        /// Same as the overload above, with an explicit refresh period passed to the watcher.
        /// </summary>
        public IFileSystemWatcher Create(string path, string filter, TimeSpan refreshPeriod, bool includeSubDir = false, bool watchForChanges = true)
        {
            return new PollingFileWatcher(path, filter, refreshPeriod, includeSubDir, watchForChanges);
        }
        #endregion
    }
}
