/*
 * Subscribes to Avalonia's URL-open event and forwards only the first opened URL, if any, to the
 * launch-context broadcaster. It must run after the application exists, since it dereferences
 * Application.Current.
 */
using System.Linq;
using Serilog;
using TelvaRia.App.Utilities;

namespace TelvaRia.DevApp;

public static class AppUriSchemeRegistrationService
{
    public static void EnsureCustomSchemeAssociation()
    {
        Avalonia.Application.Current!.UrlsOpened += HandleOpenURL;
    }

    static void HandleOpenURL(object? s, Avalonia.UrlOpenedEventArgs e)
    {
        Log.Information("Handling Open URL Event");

        var url = e.Urls.FirstOrDefault();

        Log.Information("Application open URL: " + (url ?? "<NoURL>"));

        if (url != null)
        {
            LaunchContextHelper.BroadcastLaunchContext(url);
        }
    }
}
