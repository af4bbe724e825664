/*
 * Abstracts a disposable watcher over a path whose change, create, delete and rename events each
 * pass one string.
 */
using System;

namespace Pelberia.Asset.EncodeClient
{
    public interface IFileSystemWatcher : IDisposable
    {
        IFileSystemWatcher Create(string path, bool includeSubdirectories);
        event Action<string> Changed;
        event Action<string> Created;
        event Action<string> Deleted;
        event Action<string> Renamed;
    }
}
