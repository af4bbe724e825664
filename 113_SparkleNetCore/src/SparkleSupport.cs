using System;
using System.IO;
using System.Reflection;

namespace SparkleNetCore
{
    public static class SparkleSupport
    {
        // init sparkle in appdelegates applicationDidFinishLaunching
        [System.Runtime.InteropServices.DllImport("libsparklesupport")]
        static extern void sparkle_init(Boolean terminateOnCriticalUpdates);

        // call this on a user triggered update request, can be in background
        [System.Runtime.InteropServices.DllImport("libsparklesupport")]
        static extern void sparkle_check_for_updates (Boolean inBackground);

        // call this to reset the current update cycle, to allow setting
        // automatic updates and custom time intervals once the cycle was started.
    	[System.Runtime.InteropServices.DllImport("libsparklesupport")]
        static extern void sparkle_reset_update_cycle ();

        /// <summary>
        /// Initializes Sparkle. Use this as the first method in OnApplicationDidFinishLaunching() of your AppDelegate's.
        /// This will do nothing if the app is not inside a bundle or Sparkle Framework is not present.
        /// </summary>
        /// <param name="terminateOnCriticalUpdates"> Indicates whether the app will terminate in case a critical update is installed.</param>
        public static void Init(Boolean terminateOnCriticalUpdates = true)
        {
            // Checked before the framework so a run outside a bundle gets its own message;
            // IsSparkleFrameworkPresent would also return false there.
            if (!IsAppInBundle())
            {
                Console.WriteLine("[SparkleSupport] Application is not in bundle ! Can not initialize!");
                return;
            }
            if (IsSparkleFrameworkPresent())
            {
                sparkle_init(terminateOnCriticalUpdates);
            }
            else
            {
                Console.WriteLine("[SparkleSupport] Sparkle framework is not available! Can not initialize!");
            }
        }

        /// <summary>
        /// Checks for updates. Will do nothing if the app is not inside a bundle or Sparkle Framework is not present.
        /// </summary>
        /// <param name="onBackground">Indicates whether the check runs in the background.</param>
        public static void CheckForUpdates(Boolean onBackground = true)
        {
            // Unlike Init, there is no separate bundle check; outside a bundle the framework
            // lookup fails and only the framework message is printed.
            if (IsSparkleFrameworkPresent())
            {
                sparkle_check_for_updates(onBackground);
            }
            else
            {
                Console.WriteLine("[SparkleSupport] Sparkle framework is not available! Will not check for updates!");
            }
        }

        /// <summary>
        /// Resets the current update cycle. Will do nothing if the app is not inside a bundle or Sparkle Framework is not present.
        /// </summary>
        public static void ResetUpdateCycle()
        {
            if (IsSparkleFrameworkPresent())
            {
                sparkle_reset_update_cycle();
            }
            else
            {
                Console.WriteLine("[SparkleSupport] Sparkle framework is not available! Will not check for updates!");
            }
        }

        /// <summary>
        /// Returns the path to the contents folder of the bundle, or null if the app is not in bundle.
        /// </summary>
        private static string GetAppBundleContentsFolder()
        {

            // The bundle is located from where the entry assembly lives on disk, not from the
            // process working directory.
            string appContentsFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            // LastIndexOf matches the innermost occurrence, so a bundle nested inside another
            // bundle resolves to its own Contents folder; the index points at the start of
            // "Contents", leaving the prefix ending in "/".
            int contentsFolderIndex = appContentsFolder.LastIndexOf("Contents/MacOS");
            if (contentsFolderIndex <= -1)
            {
                // Fallback for builds whose entry assembly sits under Contents/MonoBundle instead
                // of Contents/MacOS.
                contentsFolderIndex = appContentsFolder.LastIndexOf("Contents/MonoBundle");
            }

            if (contentsFolderIndex > -1)
            {
                // Path.GetDirectoryName here is taken on the prefix ending in "/", so it yields
                // the prefix itself without the slash; e.g. "/Apps/Foo.app/" gives
                // "/Apps/Foo.app", which is then checked for the ".app" suffix.
                string appFolder = Path.GetDirectoryName(appContentsFolder.Substring(0, contentsFolderIndex));
                Console.WriteLine("[SparkleSupport] looking for app folder " + appFolder + " ...");
                if (!appFolder.EndsWith(".app"))
                {
                    // not inside an app bundle
                    return null;
                }
                // Rebuilds the path to the matched Contents folder, discarding whatever subfolder
                // followed it.
                return Path.Combine(appContentsFolder.Substring(0, contentsFolderIndex), "Contents");
            }
            else
            {
                // not inside an app bundle
                return null;
            }
        }

        /// <summary>
        /// Check if the Sparkle framework is present
        /// </summary>
        /// <returns><c>true</c>, if Sparkle framework is present, <c>false</c> otherwise.</returns>
        public static Boolean IsSparkleFrameworkPresent()
        {
            string contentsFolder = GetAppBundleContentsFolder();
            if (contentsFolder != null)
            {
                // Sparkle is expected under Contents/Frameworks; only the directory's existence is
                // checked, not whether it loads.
                string sparkleFramework = Path.Combine(contentsFolder, "Frameworks/Sparkle.framework");
                Console.WriteLine("[SparkleSupport] looking for sparkle folder " + sparkleFramework + " ...");
                return Directory.Exists(sparkleFramework);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check if the app is embedded inside a bundle
        /// </summary>
        /// <returns><c>true</c>, if app is embedded inside a bundle, <c>false</c> otherwise.</returns>
        public static Boolean IsAppInBundle()
        {
            // Each call re-derives the path from the entry assembly; nothing is cached.
            return GetAppBundleContentsFolder() != null;
        }
    }
}
