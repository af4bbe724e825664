/*
 * macOS helpers that open URLs through the shared workspace and check whether an app is registered
 * for a URL scheme. Both run their AppKit calls on the main thread. Opening goes through a pool
 * task that dispatches to the main thread. The scheme check blocks the caller while it reruns
 * itself there.
 */
using System;
using AppKit;
using Foundation;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace Pelberia.Client.Communication;

[SupportedOSPlatform("macos")]
public static class PlatformUtilities
{
    public static Task OpenUrlAsync(string url)
    {
        if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            return Task.Run(() =>
            {
                NSApplication.SharedApplication
                    .InvokeOnMainThread(() =>
                    {
                        NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
                    });
            });
        }

        // Malformed or relative URLs are ignored without error.
        return Task.CompletedTask;
    }

    public static bool IsApplicationInstalled(string schemeName)
    {
        if (!NSThread.Current.IsMainThread)
        {
            var result = false;
            NSApplication.SharedApplication
                .InvokeOnMainThread(() =>
                {
                    result = IsApplicationInstalled(schemeName);
                });
            return result;
        }

        var generatedSchemeName = UriConstructor.ConstructUriForScheme(schemeName);
        return NSWorkspace.SharedWorkspace.UrlForApplication(new NSUrl(generatedSchemeName)) != null;
    }
}
