/*
 * Describes one clip download to a file that can be started, paused and cancelled, and is
 * disposable. It reports its size, temporary directory, progress and state flags, offers a
 * Completed task to await, and raises events for progress, stall changes and errors.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Vid.Vmp4Net.Client
{
    public interface IMp4Download : IDisposable
    {
        string ClipUrl { get; }
        string Filename { get; }

        long Size { get; }
        string TempDir { get; }

        int Progress { get; }
        bool IsStarted { get; }
        bool IsPaused { get; }
        bool IsCompleted { get; }
        bool IsFaulted { get; }
        bool IsCancelled { get; }

        bool IsStalled { get; }

        Task Completed { get; }

        void Start();
        void Pause();
        Task Cancel();

        event Action<int> ProgressChanged;
        event Action<bool> IsStalledChanged;
        event Action<Exception> OnError;
    }
}
