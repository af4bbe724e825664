/*
 * Puts a window into full-screen, topmost mode and returns an IDisposable that restores the
 * previous state when disposed. A UserControl overload finds its nearest Window ancestor and
 * delegates to the Window version.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace Pelberia.Controls.Extensions
{
    public static class WindowExtensions
    {
        public static IDisposable EnterFullScreenMode(this Window window)
        {
            var prev = window.WindowState;
            // Restoring to full-screen or minimized would be pointless, so those become Normal.
            // Example: a minimized window goes full screen and returns to Normal on dispose.
            if (prev == WindowState.FullScreen || prev == WindowState.Minimized)
            {
                prev = WindowState.Normal;
            }

            var prevTopmost = window.Topmost;
            window.WindowState = WindowState.FullScreen;
            window.Topmost = true;

            // Disposing restores Topmost first and then the saved state, so the caller owns the
            // restore and must keep the disposable.
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                window.Topmost = prevTopmost;
                window.WindowState = prev;
            });
        }

        public static IDisposable EnterFullScreenMode(this UserControl control)
        {
            // The lookup uses the visual tree, so the control must already be attached to a
            // window.
            var parent = control.GetVisualAncestors()
                .OfType<Window>()
                .FirstOrDefault();

            if (parent is null)
                throw new InvalidOperationException("Control has no window parent!");
            return parent.EnterFullScreenMode();
        }
    }
}
