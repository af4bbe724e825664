using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Serilog;

namespace Pelberia.Editor.Services;

/// <summary>
/// Follows whether the app is the active one: it is while any of its windows is activated. Each
/// change is logged, so the log shows when the user left and came back.
/// </summary>
public class AppActivityMonitor : ServiceBase
{
    private int _activeWindows;

    public bool IsAppActive => _activeWindows > 0;

    public event Action<bool> AppActivityChanged;

    public void Start()
    {
        Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) =>
        {
            window.Activated += (_, _) => SetActive(+1);
            window.Deactivated += (_, _) => SetActive(-1);
        }, RoutingStrategies.Direct);
    }

    private void SetActive(int delta)
    {
        var wasActive = IsAppActive;
        _activeWindows = Math.Max(0, _activeWindows + delta);
        if (wasActive == IsAppActive)
            return;

        Log.Logger.Information("Application {State}", IsAppActive ? "activated" : "deactivated");
        AppActivityChanged?.Invoke(IsAppActive);
    }
}
