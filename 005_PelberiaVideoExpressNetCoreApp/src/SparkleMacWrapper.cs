/*
 * Drives the Sparkle updater through the Objective-C runtime. CheckForUpdates calls Initialize
 * lazily. Initialize walks up from the process path to the enclosing .app bundle, loads the
 * embedded Sparkle.framework and checks that the bundle's Info.plist has SUFeedURL. It then asks
 * SUUpdater for an updater bound to that bundle and caches its handle. Each failure is logged and
 * leaves the cached handle at zero, and later checks then return without doing anything.
 */
using System.Runtime.InteropServices;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Pelberia.VideoExpress.NetCoreApp;

internal static class SparkleMacWrapper
{
    /// <summary>
    /// Selector handles are resolved once at type initialization and reused for every message send.
    /// </summary>
    private static readonly IntPtr SelUpdaterForBundle = Selector.GetHandle("updaterForBundle:");
    private static readonly IntPtr SelCheckForUpdatesInBackground = Selector.GetHandle("checkForUpdatesInBackground");
    private static readonly IntPtr SelCheckForUpdates = Selector.GetHandle("checkForUpdates:");

    private static nint _updater;
    private static bool _initialized;

    internal static void Initialize()
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return;
        }

        if (_initialized)
        {
            return;
        }

        // The flag is set before any lookup can fail, so a failed setup is not retried on later
        // calls.
        _initialized = true;

        var bundlePath = ResolveAppBundlePath();

        if (bundlePath == null)
        {
            Console.WriteLine("Sparkle: could not locate enclosing .app bundle.");
            return;
        }

        if (!TryLoadSparkleFramework(bundlePath))
        {
            return;
        }

        var appBundle = NSBundle.FromPath(bundlePath);
        if (appBundle == null)
        {
            Console.WriteLine($"Sparkle: NSBundle.FromPath failed for '{bundlePath}'.");
            return;
        }

        // The feed URL is only checked for presence and written to the log. It is not passed to
        // the updater here.
        var feedUrl = appBundle.ObjectForInfoDictionary("SUFeedURL")?.ToString();

        if (string.IsNullOrWhiteSpace(feedUrl))
        {
            Console.WriteLine($"Sparkle: SUFeedURL missing from '{bundlePath}/Contents/Info.plist'.");
            return;
        }

        // The class is looked up only after TryLoadSparkleFramework has loaded the framework that
        // provides it.
        var updaterClass = Class.GetHandle("SUUpdater");

        if (updaterClass == IntPtr.Zero)
        {
            Console.WriteLine("Sparkle: SUUpdater class not found — is Sparkle.framework embedded?");
            return;
        }

        // Sends updaterForBundle: to the SUUpdater class with the app bundle's handle and keeps
        // the returned instance.
        _updater = Messaging.IntPtr_objc_msgSend_IntPtr(updaterClass, SelUpdaterForBundle, appBundle.Handle);

        if (_updater == IntPtr.Zero)
        {
            Console.WriteLine("Sparkle: failed to create SUUpdater for app bundle.");
            return;
        }

        Console.WriteLine($"Sparkle: configured for '{bundlePath}' (feed: {feedUrl}).");
    }

    internal static void CheckForUpdates(bool inBackground)
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return;
        }

        Initialize();

        if (_updater == IntPtr.Zero)
        {
            return;
        }

        if (inBackground)
        {
            Messaging.void_objc_msgSend(_updater, SelCheckForUpdatesInBackground);
        }
        else
        {
            // The checkForUpdates: action takes a sender argument, and zero is passed as nil.
            Messaging.void_objc_msgSend_IntPtr(_updater, SelCheckForUpdates, IntPtr.Zero);
        }
    }

    /// <summary>
    /// Example: /Applications/X.app/Contents/MacOS/X is trimmed to /Applications/X.app. If no
    /// ancestor ends in .app, GetDirectoryName yields null past the root and the method returns
    /// null. It also returns null when ProcessPath is null.
    /// </summary>
    internal static string? ResolveAppBundlePath()
    {
        var exe = Environment.ProcessPath;
        var dir = exe;

        while (!string.IsNullOrEmpty(dir))
        {
            if (dir.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
            {
                return dir;
            }

            dir = Path.GetDirectoryName(dir);
        }

        return null;
    }

    /// <summary>
    /// Looks for the framework at Contents/Frameworks/Sparkle.framework inside the app bundle. It
    /// returns false, with a log line, if the bundle object cannot be created or loaded.
    /// </summary>
    private static bool TryLoadSparkleFramework(string appBundlePath)
    {
        var frameworkPath = Path.Combine(
            appBundlePath,
            "Contents",
            "Frameworks",
            "Sparkle.framework");

        var frameworkBundle = NSBundle.FromPath(frameworkPath);

        if (frameworkBundle == null)
        {
            Console.WriteLine($"Sparkle: NSBundle.FromPath failed for '{frameworkPath}'.");
            return false;
        }

        if (!frameworkBundle.Load())
        {
            Console.WriteLine($"Sparkle: NSBundle.Load failed for '{frameworkPath}'.");
            return false;
        }

        return true;
    }
}
