using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace Pelberia.Asset.UploadService.Client.Internal.Utils;

/// <summary>
/// Watches a folder by listing it every period and comparing each file's length and write time
/// with the last listing. Complete lists it one last time and then stops.
/// </summary>
internal sealed class PollingFileWatcher : IFileWatcher
{
    private readonly TimeSpan _period;
    private readonly ILogger _logger;
    private readonly object _lock = new object();
    private Dictionary<string, (long Length, DateTime LastWrite)> _known = new Dictionary<string, (long, DateTime)>();
    private Timer? _timer;
    private bool _disposed;

    public PollingFileWatcher(string path, string searchPattern, SearchOption searchOption, TimeSpan period, ILogger logger)
    {
        Path = path;
        SearchPattern = searchPattern;
        SearchOption = searchOption;
        _period = period;
        _logger = logger;
    }

    public string Path { get; }
    public string SearchPattern { get; }
    public SearchOption SearchOption { get; }
    public bool IsCompleted { get; private set; }

    public event Action<string>? Changed;
    public event Action<string>? Created;
    public event Action<string>? Deleted;
    public event Action<IFileWatcher>? Completed;

    public void Start()
    {
        Poll();
        _timer = new Timer(_ => Poll(), null, _period, _period);
    }

    public void Complete()
    {
        if (IsCompleted)
            return;
        _timer?.Dispose();
        Poll();
        IsCompleted = true;
        Completed?.Invoke(this);
    }

    private void Poll()
    {
        lock (_lock)
        {
            if (_disposed || IsCompleted)
                return;
            try
            {
                var now = new Dictionary<string, (long Length, DateTime LastWrite)>();
                if (Directory.Exists(Path))
                {
                    foreach (var file in Directory.EnumerateFiles(Path, SearchPattern, SearchOption))
                    {
                        var info = new FileInfo(file);
                        now[file] = (info.Length, info.LastWriteTimeUtc);
                    }
                }

                foreach (var file in now)
                {
                    if (!_known.TryGetValue(file.Key, out var old))
                        Created?.Invoke(file.Key);
                    else if (old != file.Value)
                        Changed?.Invoke(file.Key);
                }

                foreach (var file in _known.Keys)
                {
                    if (!now.ContainsKey(file))
                        Deleted?.Invoke(file);
                }

                _known = now;
            }
            catch (Exception error)
            {
                _logger.LogWarning(error, "Polling '{Path}' failed", Path);
            }
        }
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _disposed = true;
            _timer?.Dispose();
        }
    }
}
