/*
 * Application-level actions: bring to front, quit, and show or hide a taskbar recording badge.
 */
using System.ComponentModel;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IAppService
    {
        void BringToFront();
        void Quit();
        void ShowTaskBarIconRecordingBadge();
        void HideTaskBarIconRecordingBadge();
    }
}
