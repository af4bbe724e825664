/*
 * Registers global Window class handlers that force relayouts or redraws. One nudges the height by
 * one unit when a window is shown at scaling other than 1, another invalidates arrange when a
 * window leaves the minimized state, and on older macOS only a third posts a redraw on every size
 * change. Init wires the first two; a flag keeps the size handler from being registered twice.
 */
using System;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Pelberia.Controls
{
    public static class WindowHack
    {
        public static void Init()
        {
            InitInitialShowOnNonDefaultDPIHack();
            InitInvalidateWindowAfterExitFromMinimize();
        }

        public static void InitInitialShowOnNonDefaultDPIHack()
        {
            Avalonia.Controls.Window.IsVisibleProperty.Changed.AddClassHandler<Window>((w, e) =>
            {
                // This runs on every change to visible, not only the first. Example at scaling 1.5
                // with bounds 800x600: the height is set to 599, then a Normal-priority post
                // restores 600, and the change forces a new layout pass. Sizes of 1 or less are
                // skipped.
                if (w.IsVisible && w.DesktopScaling != 1)
                {
                    w.InvokeAfterLayoutUpdated(()=> 
                    {
                        var s = w.Bounds.Size;
                        if (s.Width > 1 && s.Height > 1)
                        {
                            w.Height = s.Deflate(new Thickness(0, 0, 0, 1)).Height;
                            Dispatcher.UIThread.InvokeAsync(() => w.Height = s.Height, DispatcherPriority.Normal);
                        }
                    });
                }
            });
        }

        public static void InitInvalidateWindowAfterExitFromMinimize()
        {
            Window.WindowStateProperty.Changed.AddClassHandler<Window>(((window, value) =>
            {
                // Fires on any change to a non-minimized state, including Normal to Maximized.
                if (WindowState.Minimized != value.GetNewValue<WindowState>())
                    window?.InvalidateArrange();
            }));
        }

        public static void PopupCenterHack()
        {

        }

        public static void InitInvalidateWindowWhenSizeChangedHack()
        {
            if (!IsMacHighSierraOrLower() || _invalidateWindowWhenSizeChangedHackInitialized)
                return;
            _invalidateWindowWhenSizeChangedHackInitialized = true;

            WindowBase.BoundsProperty.Changed.AddClassHandler<WindowBase>((window, args) =>
            {
                void invalidate()
                {
                    window.InvalidateVisual();
                }

                var size = args.GetNewValue<Rect>().Size;
                // Hidden windows and empty sizes get no redraw.
                if (!window.IsVisible || size == default)
                    return;

                Dispatcher.UIThread.Post(invalidate, DispatcherPriority.Render);
            });
        }

        private static bool _invalidateWindowWhenSizeChangedHackInitialized;
        private static bool IsMacHighSierraOrLower()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                return false;
            Version version = Environment.OSVersion.Version;
            // True only on macOS when the reported OS version is at most 18.0.0.0.
            return new Version(18, 0, 0, 0) >= version;
        }
    }
}
