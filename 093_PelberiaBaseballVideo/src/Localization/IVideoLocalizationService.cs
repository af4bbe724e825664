/*
 * Declares localization for the video module. One method formats a video asset's event
 * information. The remaining read-only string properties supply UI terms for launching the editor,
 * sending playlists, view options, sync, the stopwatch, overlay adjustment and drive errors.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Video.Localization
{
    public interface IVideoLocalizationService
    {
        string LocalizeEventInfo(VideoAsset asset);

        #region Terms
        /// <summary>
        /// Every term is get-only, so implementations decide how and when the text follows the
        /// culture.
        /// </summary>
        string CannotStartEditor { get; }
        string InstallEditorError { get; }
        string StartingEditor { get; }
        string WaitingEditorToConnect { get; }
        string EditorConnected { get; }
        string EditorLaunchFailed { get; }
        string SendingToEditor { get; }
        string SendToEditorCompleted { get; }
        string EditorIsNotRunning { get; }
        string TimeoutWaiting { get; }
        string TempPlaylistApp { get; }
        /// <summary>
        /// This softball variant sits beside TempPlaylistApp, and callers choose between the two.
        /// </summary>
        string TempPlaylistSoftballApp { get; }
        string Sending { get; }
        string RetryCounter { get; }
        string View { get; }
        string VideoPlayerViewOptionShowHeader { get; }
        string VideoPlayerViewOptionShowFooter { get; }
        string Sync { get; }
        string Set { get; }
        string GoTo { get; }
        string VideoPlayerStopwatch { get; }
        string VideoPlayerIn { get; }
        string VideoPlayerOut { get; }
        string AdjustVideo { get; }
        string MoveVideoNote { get; }
        string AdjustLeftVideo { get; }
        string AdjustRightVideo { get; }
        string ChangeVideoOpacity { get; }
        string AdjustTransparencyVideoNote { get; }
        string SliderL { get; }
        string SliderR { get; }
        string ResetAll { get; }
        string OverlayUppercase { get; }
        string DriveNotAvailableError { get; }
        #endregion

    }

}
