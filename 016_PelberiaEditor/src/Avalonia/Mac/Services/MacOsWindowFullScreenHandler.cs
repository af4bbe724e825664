/*
 * Sets how secondary top-level windows behave around macOS full screen each time one is shown.
 * Setup does nothing on other platforms and otherwise subscribes to WindowShowEvent on the UI
 * thread.
 */
using AppKit;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.View.Abstraction;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public sealed class MacOsWindowFullScreenHandler
{
    private IEventManager EventManager { get; }

    public MacOsWindowFullScreenHandler(IEventManager eventManager)
    {
        EventManager = eventManager;
    }

    public void Setup()
    {
        if (!PlatformHelper.IsOsx)
        {
            return;
        }

        SetupWindowShowEventHandler(EventManager);
    }

    private static void SetupWindowShowEventHandler(IEventManager eventManager)
    {
        eventManager.SubscribeSync<WindowShowEvent, WindowShowEventArgs>(args =>
        {
            // Only unowned windows other than the main window are changed; a missing window,
            // application, main window or native handle leaves the window untouched.
            if (args?.Window == null)
            {
                return;
            }

            if(Application.Current == null)
            {
                return;
            }

            if (args.Window.Owner != null)
            {
                return;
            }

            var mainWindow = (Application.Current.ApplicationLifetime as ClassicDesktopStyleApplicationLifetime)
                ?.MainWindow;
            if (mainWindow == null || mainWindow == args.Window)
            {
                return;
            }

            var platformHandle = args.Window.TryGetPlatformHandle() as global::Avalonia.Platform.IMacOSTopLevelPlatformHandle;
            var nsWindow = platformHandle?.NSWindow;
            if (!nsWindow.HasValue)
            {
                return;
            }

            // Wrapping the existing handle lets AppKit properties be set on the window Avalonia
            // already created.
            var wrap = new WrapWindow(nsWindow.Value);
            // Normal windows become full-screen auxiliary, so they can appear over a full-screen
            // main window. Dialogs become full-screen primary and can enter full screen
            // themselves. Other show types keep their current behavior.
            switch (args.Type)
            {
                case WindowShowType.Normal:
                    wrap.CollectionBehavior = NSWindowCollectionBehavior.FullScreenAuxiliary;
                    break;
                case WindowShowType.Dialog:
                    wrap.CollectionBehavior = NSWindowCollectionBehavior.FullScreenPrimary;
                    break;
            }
        }, ThreadOption.UIThread);
    }
}
