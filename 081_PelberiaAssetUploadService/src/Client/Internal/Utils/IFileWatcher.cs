/*
 * Describes a disposable watcher over a path, search pattern and depth that reports created,
 * changed and deleted paths and signals its own completion.
 */
using System;

namespace Pelberia.Asset.UploadService.Client.Internal.Utils
{
    internal interface IFileWatcher : IDisposable
    {
        string Path { get; }

        string SearchPattern { get; }

        System.IO.SearchOption SearchOption { get; }

        bool IsCompleted { get; }

        event Action<string> Changed;

        event Action<string> Created;

        event Action<string> Deleted;

        event Action<IFileWatcher> Completed;

        void Start();

        void Complete();
    }
}
