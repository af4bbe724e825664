using Pelberia.Editor.ViewModel.Media;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	/// <summary>
	/// Provides the view model state required to render the live capture toolbar with same behavior
	/// across all hosts (daily tasks, edit tab and dialogs).
	/// </summary>
    public interface ILiveCaptureToolbarHost
    {
        /// <summary>
        /// The live preview control.
        /// </summary>
        ILivePreviewControlViewModel? LivePreviewControl { get; }

        /// <summary>
        /// The live capture control.
        /// </summary>
        ILiveCaptureControlViewModel? LiveCaptureControl { get; }

        /// <summary>
        /// Gets a value indicating whether the host is visible or not.
        /// </summary>
        bool IsLiveCaptureToolbarVisible { get; }

        /// <summary>
        /// Gets a value indicating whether it can manage media source.
        /// </summary>
        bool CanManageLiveCapture { get; }
    }
}
