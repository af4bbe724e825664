/*
 * Activates the main window, sets its minimum size, switches it to full screen, and saves and
 * restores its placement through local storage. GetMainWindow finds the window by checking the
 * application's main window and then searching all open windows for a MainWindow.
 * RestoreWindowState reads what SaveWindowState writes, under the full name of MainViewModel as
 * the key. When nothing usable is stored, the window is maximized instead.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Pelberia.Baseball.App.Extensions;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Controls.Extensions;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.App.Services;

public sealed class AppWindowService : IAppWindowService
{
    private readonly ILocalStorage _localStorage;

    public AppWindowService(ILocalStorage localStorage)
    {
        _localStorage = localStorage;
    }

    public void Activate()
    {
        GetMainWindow().Activate();
    }

    public IDisposable EnterFullScreenMode(object wnd)
    {

        // Any argument that is not a Window, null included, falls back to the main window; macOS
        // gets its own full-screen extension.
        var window = wnd as Window ?? GetMainWindow();

        return RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
            ? window.EnterFullScreenModeMacOS()
            : window.EnterFullScreenMode();
    }

    public void ChangeMinWindowSize(double newMinWidth, double newMinHeight)
    {
        var mainWindow = GetMainWindow();

        // GetMainWindow returns null when no MainWindow is open, in which case this does nothing.
        if (mainWindow != null)
        {
            mainWindow.MinWidth = newMinWidth;
            mainWindow.MinHeight = newMinHeight;
        }
    }

    public void SaveWindowState(IWindowWrapper windowWrapper)
    {
        System.CommonContract.RequiresArgumentNotNull(windowWrapper != null, nameof(windowWrapper));

        // The window is put back to Normal first, so the snapshot below is taken from a Normal
        // window rather than a minimized or full-screen one.
        if (windowWrapper.WindowState is WindowState.Minimized or WindowState.FullScreen)
        {
            windowWrapper.WindowState = WindowState.Normal;
        }

        var appWindowState = AppWindowState.Get(windowWrapper);
        _localStorage.Set(appWindowState, typeof(MainViewModel).FullName);
    }

    public void RestoreWindowState(IWindowWrapper windowWrapper, bool forceDefaultSize = false)
    {
        System.CommonContract.RequiresArgumentNotNull(windowWrapper != null, nameof(windowWrapper));

        if (forceDefaultSize)
        {
            SetDefaultWindowSize(windowWrapper);
            return;
        }

        var state = _localStorage.Get<AppWindowState>(null, typeof(MainViewModel).FullName);

        // Can't restore window size if no state is found
        if (state?.Screen != null)
        {
            // A saved screen only matches if it is still attached with the same primary flag,
            // scaling and bounds. After a monitor change no match is found, and the window is
            // maximized.
            var screen = windowWrapper.AllScreens.FirstOrDefault(x => IsSameScreen(x, state.Screen));

            // Can't restore window size if the screen is not found
            if (screen != null)
            {
                // Stored coordinates are truncated to int, so 100.7 becomes 100.
                var windowBounds = new PixelRect((int)state.LocationX, (int)state.LocationY, (int)state.Width, (int)state.Height);

                windowWrapper.Position = windowBounds.TopLeft;
                windowWrapper.Height = windowBounds.Height;
                windowWrapper.Width = windowBounds.Width;
                windowWrapper.WindowState = state.WindowState;
            }
            else
            {
                SetDefaultWindowSize(windowWrapper);
            }
        }
        else
        {
            SetDefaultWindowSize(windowWrapper);
        }
    }

    private static void SetDefaultWindowSize(IWindowWrapper windowWrapper)
    {
        windowWrapper.WindowState = WindowState.Maximized;
    }

    private static bool IsSameScreen(Screen screen, AppWindowState.ScreenInfo screenInfo)
    {
        var pixelRect = new PixelRect(screenInfo.Left, screenInfo.Top, screenInfo.Width, screenInfo.Height);

        // Comparing with double.Epsilon makes this an exact equality check on scaling.
        return screen.IsPrimary == screenInfo.Primary
            && Math.Abs(screen.Scaling - screenInfo.PixelDensity) < double.Epsilon
            && screen.Bounds == pixelRect;
    }

    private static Window GetMainWindow()
    {
        var mainWindow = Application.Current.MainWindow();
        // The application's main window may be some other window, so this falls back to the first
        // open MainWindow, or null.
        if (mainWindow is not MainWindow)
        {
            mainWindow = Application.Current.Windows().OfType<MainWindow>().FirstOrDefault();
        }

        return mainWindow;
    }
}
