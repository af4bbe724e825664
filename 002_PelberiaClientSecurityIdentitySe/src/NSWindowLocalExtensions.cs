/*
 * Begins a sheet for the window on the application's main window and returns a disposable whose
 * disposal ends that sheet.
 */
using System;
using AppKit;
using System.Reactive.Disposables;

namespace Pelberia.Security.IdentityServer.Mac;

static class NSWindowLocalExtensions
{
    public static IDisposable ShowAsSheet(this NSWindow wnd)
    {
        NSApplication.SharedApplication.BeginSheet(wnd,
            NSApplication.SharedApplication.MainWindow);
        return Disposable.Create(() => NSApplication.SharedApplication.EndSheet(wnd));
    }
}
