using Pelberia.Editor.Mvvm;

namespace Pelberia.Editor.ViewModel.Media
{
    /// <summary>
    /// Live preview controls, both inside the player and in the detached window; dispose it when
    /// the owner goes away.
    /// </summary>
    public interface ILivePreviewControlViewModel : IDisposable
    {
        /// <summary>
        /// command to revert to live preview within the preview player
        /// </summary>
        IDelegateCommand JumpToLivePreviewCommand { get; }

        /// <summary>
        /// command to detach/attach the live preview window
        /// </summary>
        IDelegateCommand ToggleLivePreviewWindowCommand { get; }
        
        /// <summary>
        /// Whether the detach or attach command can run right now.
        /// </summary>
        bool CanToggleLivePreviewWindow { get; }

        /// <summary>
        /// Determines the visibility of the live preview button that will transition
        /// from live preview inside the main player - so preview to live
        /// </summary>
        bool IsLivePreviewVisible { get; }
        
        /// <summary>
        /// Determines the availability of live preview - availability requiring rtsp url and content via api
        /// </summary>
        bool IsLivePreviewAvailable { get; }

        /// <summary>
        /// Determines whether the live preview window is active or not
        /// </summary>
        bool IsLivePreviewWindowActive { get; }

        /// <summary>
        /// Determines whether the jump to live button is visible inside the live preview window
        /// </summary>
        bool IsJumpToLiveVisible { get; }
    }
}
