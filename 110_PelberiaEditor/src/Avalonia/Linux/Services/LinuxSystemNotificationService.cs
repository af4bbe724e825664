using System;
using System.Diagnostics;
using Serilog;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.Avalonia.Linux.Services;

/// <summary>
/// The desktop notifications on Linux: each one goes to the freedesktop notification server
/// through notify-send. The notification carries no button there, and a shown one expires on its own.
/// </summary>
public class LinuxSystemNotificationService : SystemNotificationServiceBase
{
    public override void Show(string title, string message, string buttonName, string activityName, string activityId, string? groupId = null, bool bringToForeground = true, bool isSilent = false)
    {
        try
        {
            var startInfo = new ProcessStartInfo("notify-send") { UseShellExecute = false };
            startInfo.ArgumentList.Add("--app-name=" + Pelberia.Editor.Model.Constants.Application.Name);
            startInfo.ArgumentList.Add(title);
            startInfo.ArgumentList.Add(message);
            Process.Start(startInfo)?.Dispose();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to show notification for activity {ActivityName} with id {ActivityId}", activityName, activityId);
        }
    }

    public override void Hide(string groupId)
    {
    }
}
