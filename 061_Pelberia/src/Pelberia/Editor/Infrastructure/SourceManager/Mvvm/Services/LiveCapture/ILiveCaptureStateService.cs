using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture
{
    /// <summary>
    /// Represents a service that contains information about all currently active live
    /// capture tasks.
    /// </summary>
    public interface ILiveCaptureStateService : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Checks if a live capture task is currently running for the given file id.
        /// </summary>
        /// <param name="assetId">The asset id that should be resolved by the live capture task.</param>
        /// <returns>True when the live capture task is active, otherwise false.</returns>
        bool CheckIsLiveCaptureRunning(string assetId);

        /// <summary>
        /// Gets the live capture options for the given file id.
        /// </summary>
        /// <param name="assetId">The asset id that should be resolved by the live capture task.</param>
        /// <returns>The live capture options.</returns>
        LiveCaptureOptions GetLiveCaptureOptions(string assetId);

        /// <summary>
        /// Stream notifications if the state of any live capture task changes.
        ///
        /// The list will emit all currently active live capture tasks.
        ///
        /// Use the <see cref="PausedChanged"/> property for live capture tasks that have been paused.
        /// </summary>
        IObservable<List<LiveCaptureTask>> StateChanged { get; }

        /// <summary>
        /// Status list of running live capture tasks.
        /// To monitor the list use the <see cref="StateChanged"/> stream.
        /// </summary>
        List<LiveCaptureTask> RunningLiveCaptures { get; }

        /// <summary>
        /// Gets a value indicating wether there is a managed live capture task
        /// currently running.
        /// </summary>
        bool IsLiveCaptureRunning { get; }

        /// <summary>
        /// Stream notifications if the state of any paused live capture task changes.
        ///
        /// The list will emit all live capture tasksthat are currently paused.
        ///
        /// Use the <see cref="StateChanged"/> property for active live capture tasks.
        /// </summary>
        IObservable<List<LiveCaptureTask>> PausedChanged { get; }

        /// <summary>
        /// Status list of paused live capture tasks.
        /// To monitor the list use the <see cref="PausedChanged"/> stream.
        /// </summary>
        List<LiveCaptureTask> PausedLiveCaptures { get; }

        /// <summary>
        /// Gets a value indicating wether there is a managed live capture task
        /// currently paused.
        /// </summary>
        bool IsLiveCapturePaused { get; }
    }
}
