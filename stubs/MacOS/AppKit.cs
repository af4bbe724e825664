// Stand-in for MonoMac.AppKit (the MonoMac / Xamarin.Mac bindings are not served on NuGet):
// NSApplication.Init, through the Objective-C runtime of macOS.
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
    public class NSApplication
    {
        private static bool _initialized;

        /// <summary>Creates the shared application ([NSApplication sharedApplication]) once.</summary>
        public static void Init()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;
            Messaging.IntPtr_objc_msgSend(Class.GetHandle("NSApplication"), Selector.GetHandle("sharedApplication"));
        }
    }
}
