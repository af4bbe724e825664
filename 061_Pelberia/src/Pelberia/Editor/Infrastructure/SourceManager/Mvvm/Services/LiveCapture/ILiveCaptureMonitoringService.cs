using System.Threading.Tasks;
using Pelberia.Editor.Model.Events;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture
{
    /// <summary>
    /// Tracks running live capture sessions per edit and stops them, either for one edit or all at
    /// once. Callers check IsLiveCaptureRunning or CheckIsLiveCaptureRunning before stopping, and
    /// IsLastActiveEditPane throws ArgumentOutOfRangeException for a placement it does not handle.
    /// </summary>
    public interface ILiveCaptureMonitoringService
    {
        /// <summary>
        /// Gets a value indicating wether there is currently a running live capture task.
        /// </summary>
        bool IsLiveCaptureRunning { get; }

        /// <summary>
        /// Checks if a given live capture task is currently running.
        /// </summary>
        /// <param name="editId">The ID of the edit to check.</param>
        /// <returns>True when the live capture is running, otherwise false.</returns>
        bool CheckIsLiveCaptureRunning(string editId);

        /// <summary>
        /// Checkes if the live capture task is the last, currently active edit pane.
        /// </summary>
        /// <param name="editId">The ID of the edit to check.</param>
        /// <param name="placement">The panel placement of the edit.</param>
        /// <returns>True when it is positioned last, otherwise false.</returns>
        /// <exception cref="ArgumentOutOfRangeException" />
        bool IsLastActiveEditPane(string editId, PanelPlacement placement);

        /// <summary>
        /// Stops all running live capture sessions for a given edit.
        /// </summary>
        /// <param name="edit">The edit to stop the running live capture session for.</param>
        /// <returns>Task representing the stop operation.</returns>
        Task StopRunningLiveCaptures(CustomerEdit edit);

        /// <summary>
        /// Stops all running live capture sessions.
        /// </summary>
        /// <returns>Task representing the stop operation.</returns>
        Task StopAllRunningLiveCaptures();
    }
}
