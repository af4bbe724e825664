/*
 * Shows or hides a recording badge on the taskbar icon and sets its progress value, visibility and
 * indeterminate mode.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface ITaskbarBadgeService
{
    void HideTaskBarIconRecordingBadge();

    void ShowTaskBarIconRecordingBadge();


    void SetTaskBarIconProgress(double value, bool showProgress, bool isIndeterminate);
}
