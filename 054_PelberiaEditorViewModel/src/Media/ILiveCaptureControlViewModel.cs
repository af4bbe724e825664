using Pelberia.Editor.Mvvm;

namespace Pelberia.Editor.ViewModel.Media
{
    /// <summary>
    /// Live capture controls for the current media; dispose it to release its subscriptions.
    /// </summary>
    public interface ILiveCaptureControlViewModel : IDisposable
    {
        /// <summary>
        /// Command to create a snapshot edit.
        /// </summary>
        IDelegateCommand CreateLiveCaptureEditCommand { get; }

        /// <summary>
        /// Command to stop recording.
        /// </summary>
        IAsyncCommand StopLiveCaptureCommand { get; }

        /// <summary>
        /// Command to pause recording.
        /// </summary>
        IAsyncCommand PauseLiveCaptureCommand { get; }

        /// <summary>
        /// Command to resume recording.
        /// </summary>
        IDelegateCommand ResumeLiveCaptureCommand { get; }

        /// <summary>
        /// True if the currently playing media supports live capture.
        /// </summary>
        bool IsLiveCaptureAvailable { get; }

        /// <summary>
        /// True if at least one clipper is running among the available clippers.
        /// </summary>
        bool IsAnyLiveCaptureRunning { get; }

        /// <summary>
        /// True if at least one live clipper is paused.
        /// </summary>
        bool IsLiveCapturePaused { get; }
    }
}
