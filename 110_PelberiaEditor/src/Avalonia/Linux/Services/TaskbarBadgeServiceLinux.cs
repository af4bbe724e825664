using Avalonia;
using Avalonia.Threading;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.Avalonia.Linux.Services;

/// <summary>
/// Linux desktops have no common taskbar badge, so the main window's title carries the recording
/// mark and the progress in percent.
/// </summary>
public class TaskbarBadgeServiceLinux : ITaskbarBadgeService
{
    private bool _recording;
    private string? _progress;
    private string? _title;

    public void HideTaskBarIconRecordingBadge() => Update(() => _recording = false);

    public void ShowTaskBarIconRecordingBadge() => Update(() => _recording = true);

    public void SetTaskBarIconProgress(double value, bool showProgress, bool isIndeterminate) =>
        Update(() => _progress = !showProgress ? null : isIndeterminate ? "…" : $"{value:P0}");

    private void Update(System.Action change) => Dispatcher.UIThread.Post(() =>
    {
        change();
        var window = global::Avalonia.Application.Current?.MainWindow();
        if (window == null)
        {
            return;
        }

        _title ??= window.Title;
        window.Title = (_recording ? "REC " : "") + (_progress != null ? $"[{_progress}] " : "") + _title;
    });
}
