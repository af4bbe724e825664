/*
 * Watches a folder by polling rather than through OS notifications. On each timer tick it lists
 * the matching files, compares their last-write times with those seen on the previous tick, and
 * raises Created, Changed or Deleted. State lives in a path-to-time dictionary that persists
 * between ticks. Renamed is never raised here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using Serilog;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Services.Syncing;

public class PollingFileWatcher : IFileSystemWatcher, IDisposable
{
    public event Action<string> Changed;
    public event Action<string> Created;
    public event Action<string> Deleted;
    public event Action<string> Renamed;
    
    public bool IncludeSubdirectories { get; set; }
    
    public bool WatchForChanges { get; set; }

    public PollingFileWatcher(string path, string filter, bool includeSubdirectories = false, bool watchForChanges = true)
        : this(path, filter, includeSubdirectories, watchForChanges, TimeSpan.FromSeconds(2))
    {
    }

    public PollingFileWatcher(string path, string filter, TimeSpan refreshPeriod, bool includeSubdirectories = false, bool watchForChanges = true)
        : this(path, filter, includeSubdirectories, watchForChanges, refreshPeriod)
    {
    }

    /// <summary>
    /// Polling starts right away in the constructor; the other constructors use a 2-second period
    /// by default.
    /// </summary>
    public PollingFileWatcher(string path, string filter, bool includeSubdirectories, bool watchForChanges, TimeSpan period)
    {
        _path = path ?? throw new ArgumentNullException(nameof(path));
        _filter = filter;
        IncludeSubdirectories = includeSubdirectories;
        WatchForChanges = watchForChanges;
        // Observable.Interval ticks on a scheduler thread, so the events are raised off the thread
        // that created the watcher.
        _timer = Observable.Interval(period).Subscribe(_ =>
        {
            CheckForChanges();
        });
    }

    private void CheckForChanges()
    {
        try
        {
            // Starts as every path known from the last tick; each path still found is removed, and
            // whatever is left counts as deleted.
            var usedLastWriteTimes = new HashSet<string>(_lastFilesWriteTimes.Keys);

            // If the folder is missing, nothing is removed from the set, so every known file is
            // reported as deleted.
            if (Directory.Exists(_path))
            {
                UpdateForPath(_path, usedLastWriteTimes);
            }

            // Process removed files
            foreach (var filePath in usedLastWriteTimes)
            {
                Deleted?.Invoke(filePath);
                _lastFilesWriteTimes.Remove(filePath);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "PollingFileWatcher error");
            // Clearing the cache makes the next successful tick report every existing file as
            // Created again.
            _lastFilesWriteTimes.Clear();
        }
    }

    private void UpdateForPath(string directory, HashSet<string> deletedFiles)
    {
        var files = Directory.GetFiles(directory, _filter, IncludeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        foreach (var filePath in files)
        {
            deletedFiles.Remove(filePath);

            // With WatchForChanges off, every time is MinValue, so Changed never fires and only
            // creations and deletions are reported.
            var currentLastWriteTime = WatchForChanges ? File.GetLastWriteTime(filePath) : DateTime.MinValue;

            if (_lastFilesWriteTimes.TryGetValue(filePath, out var previousLastWriteTime))
            {
                // Only a newer write time counts; a file whose time moves backward raises nothing
                // but still stores the new time.
                if (currentLastWriteTime > previousLastWriteTime)
                {
                    Changed?.Invoke(filePath);
                }
            }
            else
            {
                // Because the dictionary starts empty, the first tick reports every existing file
                // as Created.
                Created?.Invoke(filePath);
            }

            _lastFilesWriteTimes[filePath] = currentLastWriteTime;
        }
    }

    /// <summary>
    /// Disposing stops the polling; event subscribers stay attached.
    /// </summary>
    public void Dispose()
    {
        _timer?.Dispose();
        _timer = null;
    }
    
    private readonly Dictionary<string, DateTime> _lastFilesWriteTimes = new Dictionary<string, DateTime>();
    private readonly string _path;
    private readonly string _filter;
    private IDisposable _timer;
}
