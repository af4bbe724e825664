/*
 * Shows or hides a recording badge and sets progress on the main window's taskbar button, by
 * resolving the window's native handle and passing it to a WinTaskbarOverlayHandler. Each method
 * returns silently when the main window has no platform handle. The badge is a PNG embedded
 * resource, loaded again on every show.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Pelberia.Editor.Avalonia;
using Pelberia.Editor.Avalonia.Win.Native;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.Avalonia.Win.Services.Taskbar;

public class TaskbarBadgeServiceWin : ITaskbarBadgeService
{
    private readonly WinTaskbarOverlayHandler _taskbarOverlayHandler = new WinTaskbarOverlayHandler();

    private static nint? GetMainWindowHandle()
    {
        var window = Application.Current.MainWindow();
        return window.TryGetPlatformHandle()?.Handle;
    }

    private const string RecordingBadgeResourceName = "RecordingBadge.png";

    public void HideTaskBarIconRecordingBadge()
    {
        var mainWindow = GetMainWindowHandle();

        if (mainWindow is null)
        {
            return;
        }

        _taskbarOverlayHandler.RemoveOverlayIcon(mainWindow!.Value);
    }

    public void ShowTaskBarIconRecordingBadge()
    {
        var mainWindow = GetMainWindowHandle();

        if (mainWindow is null)
        {
            return;
        }

        using var fileStream = GetRecordingBadgeStream();

        if (fileStream is null)
        {
            return;
        }

        // The stream and bitmap are disposed when the method ends, after the icon handle has been
        // passed on.
        using var bitmap = new Bitmap(fileStream);

        _taskbarOverlayHandler.SetOverlayIcon(mainWindow!.Value, bitmap.GetHicon());
    }

    public void SetTaskBarIconProgress(double value, bool showProgress, bool isIndeterminate)
    {
        var mainWindow = GetMainWindowHandle();

        if (mainWindow is null)
        {
            return;
        }

        _taskbarOverlayHandler.SetProgress(mainWindow!.Value, value, showProgress, isIndeterminate);
    }

    private static Stream? GetRecordingBadgeStream()
    {
        var assembly = Assembly.GetExecutingAssembly();

        // Matches by suffix because manifest resource names carry a prefix. The first match wins,
        // and null means no badge is shown.
        var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(str => str.EndsWith(RecordingBadgeResourceName));

        return resourceName is not null ?
            assembly.GetManifestResourceStream(resourceName) :
            null;
    }
}
