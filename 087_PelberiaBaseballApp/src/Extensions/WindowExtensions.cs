/*
 * Puts an Avalonia window into full screen and returns a disposable that restores its earlier
 * state.
 */
using Avalonia.Controls;
using System;
using System.Reactive.Disposables;

namespace Pelberia.Baseball.App.Extensions
{
    public static class WindowExtensions
    {
        public static IDisposable EnterFullScreenModeMacOS(this Window window)
        {
            var lastWindowState = window.WindowState;
            // Minimized is restored as Normal, so disposing shows the window instead of minimizing
            // it again.
            if( lastWindowState == WindowState.Minimized )
            {
                lastWindowState = WindowState.Normal;
            }
            window.WindowState = WindowState.FullScreen;
            return Disposable.Create(() =>
            {
                window.WindowState = lastWindowState;
            });
        }
    }
}
