// Plain stand-ins for the .NET for macOS bindings (AppKit, Foundation, ObjCRuntime, CoreGraphics,
// CoreServices, UserNotifications, WebKit; not served on NuGet) that the Editor's macOS layer (016) and
// the macOS login dialogs (002) name.
// Those branches run only on macOS, where the real bindings are linked; here every member that
// would reach the Objective-C runtime throws PlatformNotSupportedException. The login dialogs' window,
// sheet and web view objects hold the state the callers set: a loaded request becomes the view's Url and
// raises the navigation delegate's start, commit and finish calls; closing a window raises WillClose.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ObjCRuntime
{
    /// <summary>
    /// Only wraps the pointer and converts both ways; the binding's NativeHandle also offers Zero,
    /// a Handle property and equality.
    /// </summary>
    public readonly struct NativeHandle
    {
        private readonly IntPtr _handle;
        public NativeHandle(IntPtr handle) => _handle = handle;
        public static implicit operator NativeHandle(IntPtr handle) => new(handle);
        public static implicit operator IntPtr(NativeHandle handle) => handle._handle;
    }

    public class Class
    {
        public Class(string name) => throw MacOnly.Error();
        public Class(Type type) => throw MacOnly.Error();
    }

    public class Selector
    {
        public Selector(string name) => throw MacOnly.Error();
    }

    public class MarshalManagedExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }

    public class MarshalObjectiveCExceptionEventArgs : EventArgs
    {
        public Foundation.NSException Exception { get; set; }
    }

    public delegate void MarshalManagedExceptionHandler(object sender, MarshalManagedExceptionEventArgs args);
    public delegate void MarshalObjectiveCExceptionHandler(object sender, MarshalObjectiveCExceptionEventArgs args);

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool Conditional { get; set; }
    }

    public static class Runtime
    {
        /// <summary>
        /// Neither event is ever raised in this stub; in the binding they fire when an exception
        /// crosses between managed code and Objective-C.
        /// </summary>
        public static event MarshalManagedExceptionHandler MarshalManagedException;
        public static event MarshalObjectiveCExceptionHandler MarshalObjectiveCException;
    }

    internal static class MacOnly
    {
        internal static PlatformNotSupportedException Error() => new("macOS bindings are not available on this platform");
    }
}

namespace Foundation
{
    using ObjCRuntime;

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public class ExportAttribute(string selector) : Attribute
    {
        public string Selector { get; } = selector;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
    }

    public class NSObject : IDisposable
    {
        /// <summary>
        /// Succeeds without any native object, unlike the binding, which allocates one;
        /// Dispose(bool) below releases nothing for the same reason.
        /// </summary>
        public NSObject() { }
        protected NSObject(NativeHandle handle) => throw MacOnly.Error();
        public virtual NativeHandle Handle { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public void InvokeOnMainThread(Action action) => throw MacOnly.Error();
        public virtual void SetValueForKey(NSObject value, NSString key) => throw MacOnly.Error();
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class NSString : NSObject
    {
        private readonly string _value;
        /// <summary>
        /// The binding creates a native string from the value; here the text is only kept, and
        /// ToString returns it unchanged.
        /// </summary>
        public NSString(string value) => _value = value;
        public override string ToString() => _value;
    }

    public class NSUrl : NSObject
    {
        private readonly string _url;
        /// <summary>
        /// Keeps the text as given, with no parsing, where the binding creates a native NSURL from
        /// the string.
        /// </summary>
        public NSUrl(string url) => _url = url;
        public override string ToString() => _url;
        public string Path => throw MacOnly.Error();
        public string AbsoluteString => throw MacOnly.Error();
    }

    public class NSUrlRequest : NSObject
    {
        public NSUrlRequest(NSUrl url) => Url = url;
        public NSUrl Url { get; }
    }

    public class NSHttpCookie : NSObject
    {
        public NSHttpCookie(string name, string value, string path, string domain)
        {
            Name = name;
            Value = value;
            Path = path;
            Domain = domain;
        }

        public string Name { get; }
        public string Value { get; }
        public string Path { get; }
        public string Domain { get; }
    }

    public class NSData : NSObject
    {
        public static NSData FromArray(byte[] buffer) => throw MacOnly.Error();
        public byte[] ToArray() => throw MacOnly.Error();
        public System.IO.Stream AsStream() => throw MacOnly.Error();
    }

    public class NSError : NSObject
    {
        public string LocalizedDescription => throw MacOnly.Error();
    }

    public class NSException : NSObject
    {
        public string Name => throw MacOnly.Error();
        public string Reason => throw MacOnly.Error();
        public string[] CallStackSymbols => throw MacOnly.Error();
    }

    public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
    {
        public virtual NSObject this[NSObject key] { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public virtual NSObject this[string key] { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool TryGetValue(NSObject key, out NSObject value) => throw MacOnly.Error();
        public bool ContainsKey(NSObject key) => throw MacOnly.Error();
        public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => throw MacOnly.Error();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NSMutableDictionary : NSDictionary
    {
    }

    public class NSSet<T> : NSObject where T : NSObject
    {
        public NSSet(params T[] objects) => throw MacOnly.Error();
    }

    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle => throw MacOnly.Error();
        public NSDictionary InfoDictionary => throw MacOnly.Error();
        public string BundleIdentifier => throw MacOnly.Error();
    }

    public class NSThread : NSObject
    {
        public static NSThread Current => throw MacOnly.Error();
        public bool IsMainThread => throw MacOnly.Error();
    }

    public class NSNotification : NSObject
    {
        public NSObject Object => throw MacOnly.Error();
    }

    public class NSNotificationCenter : NSObject
    {
        public static NSNotificationCenter DefaultCenter => throw MacOnly.Error();
        public NSObject AddObserver(NSString name, Action<NSNotification> handler, NSObject fromObject) => throw MacOnly.Error();
        public void RemoveObserver(NSObject observer) => throw MacOnly.Error();
    }

    [Flags]
    public enum NSActivityOptions : ulong
    {
        IdleDisplaySleepDisabled = 1UL << 40,
        IdleSystemSleepDisabled = 1UL << 20,
        SuddenTerminationDisabled = 1UL << 14,
        AutomaticTerminationDisabled = 1UL << 15,
        UserInitiated = 0x00FFFFFFUL | IdleSystemSleepDisabled,
        Background = 0x000000FFUL,
        LatencyCritical = 0xFF00000000UL
    }

    public class NSProcessInfo : NSObject
    {
        public NSObject BeginActivity(NSActivityOptions options, string reason) => throw MacOnly.Error();
        public void EndActivity(NSObject activity) => throw MacOnly.Error();
    }

    public class NSAppleEventDescriptor : NSObject
    {
        public NSAppleEventDescriptor DescriptorAtIndex(nint index) => throw MacOnly.Error();
        public nint NumberOfItems => throw MacOnly.Error();
        public string StringValue => throw MacOnly.Error();
    }

    public enum AEEventClass : uint
    {
        Internet = 0x4755524C
    }

    public enum AEEventID : uint
    {
        GetUrl = 0x4755524C
    }

    public class NSAppleEventManager : NSObject
    {
        public static NSAppleEventManager SharedAppleEventManager => throw MacOnly.Error();
        public void SetEventHandler(NSObject handler, Selector handleEventSelector, AEEventClass eventClass, AEEventID eventID) => throw MacOnly.Error();
    }
}

namespace CoreGraphics
{
    using ObjCRuntime;

    public struct CGRect(double x, double y, double width, double height)
    {
        public static readonly CGRect Empty = default;
        public double X = x, Y = y, Width = width, Height = height;
    }

    public struct CGSize(double width, double height)
    {
        public double Width = width, Height = height;
    }

    [Flags]
    public enum CGBitmapFlags : uint
    {
        None = 0,
        PremultipliedLast = 1,
        ByteOrder32Big = 4 << 12
    }

    public enum CGColorRenderingIntent
    {
        Default
    }

    public class CGColorSpace : IDisposable
    {
        public static CGColorSpace CreateDeviceRGB() => throw MacOnly.Error();
        public void Dispose() { }
    }

    public class CGDataProvider : IDisposable
    {
        public CGDataProvider(IntPtr memoryBlock, int size, Action<IntPtr> releaseMemoryBlockCallback) => throw MacOnly.Error();
        public void Dispose() { }
    }

    public class CGImage : IDisposable
    {
        public CGImage(int width, int height, int bitsPerComponent, int bitsPerPixel, int bytesPerRow, CGColorSpace colorSpace,
            CGBitmapFlags bitmapFlags, CGDataProvider provider, System.Runtime.InteropServices.NFloat[] decode, bool shouldInterpolate, CGColorRenderingIntent intent) =>
            throw MacOnly.Error();
        public void Dispose() { }
    }
}

namespace CoreServices
{
    public static class LaunchServices
    {
        public static int SetDefaultHandlerForUrlScheme(string urlScheme, string bundleId) => throw ObjCRuntime.MacOnly.Error();
    }
}

namespace AppKit
{
    using System.Runtime.InteropServices;
    using CoreGraphics;
    using Foundation;
    using ObjCRuntime;

    public interface INSPasteboardWriting
    {
    }

    public enum NSApplicationActivationOptions : ulong
    {
        ActivateAllWindows = 1,
        ActivateIgnoringOtherWindows = 2,
        ActivateIgnoringOtherApps = 2
    }

    [Flags]
    public enum NSWorkspaceLaunchOptions : ulong
    {
        Default = 0x00010000,
        AllowingClassicStartup = 0x00020000
    }

    [Flags]
    public enum NSEventModifierMask : ulong
    {
        ShiftKeyMask = 1 << 17,
        ControlKeyMask = 1 << 18,
        AlternateKeyMask = 1 << 19,
        CommandKeyMask = 1 << 20
    }

    public enum NSKey : ushort
    {
        UpArrow = 0xF700, DownArrow, LeftArrow, RightArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, F16, F17, F18, F19, F20,
        Home = 0xF729, End = 0xF72B, PageUp = 0xF72C, PageDown = 0xF72D, Delete = 0xF728
    }

    public enum NSCellStateValue : long
    {
        Mixed = -1,
        Off = 0,
        On = 1
    }

    public enum NSBitmapImageFileType : ulong
    {
        Png = 4
    }

    public enum NSProgressIndicatorStyle : ulong
    {
        Bar = 0,
        Spinning = 1
    }

    [Flags]
    public enum NSWindowCollectionBehavior : ulong
    {
        Default = 0,
        FullScreenPrimary = 1 << 7,
        FullScreenAuxiliary = 1 << 8
    }

    public enum NSWindowLevel : long
    {
        Normal = 0,
        Floating = 3
    }

    [Flags]
    public enum NSWindowStyle : ulong
    {
        Borderless = 0,
        Titled = 1 << 0,
        Closable = 1 << 1,
        Miniaturizable = 1 << 2,
        Resizable = 1 << 3
    }

    public class NSApplication : NSObject
    {
        public static void Init() => throw MacOnly.Error();
        /// <summary>
        /// A plain managed object made when the type is first used, so it needs no Init, unlike the
        /// binding's native shared application; MainWindow is only a stored value.
        /// </summary>
        public static NSApplication SharedApplication { get; } = new NSApplication();
        public NSWindow MainWindow { get; set; }

        /// <summary>The sheet shows attached to the given window until EndSheet.</summary>
        public void BeginSheet(NSWindow sheet, NSWindow docWindow) => sheet.IsVisible = true;

        /// <summary>
        /// Closes the sheet, so WillClose fires if BeginSheet made it visible; AppKit's endSheet
        /// only ends the sheet session and leaves ordering the sheet out to the caller.
        /// </summary>
        public void EndSheet(NSWindow sheet) => sheet.Close();

        public NSMenu MainMenu { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSMenu Menu { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSMenu WindowsMenu { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSDockTile DockTile => throw MacOnly.Error();
        public NSImage ApplicationIconImage => throw MacOnly.Error();
    }

    public class NSDockTile : NSObject
    {
        public string BadgeLabel { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSView ContentView { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public void Display() => throw MacOnly.Error();
    }

    public class NSRunningApplication : NSObject
    {
        public static NSRunningApplication CurrentApplication => throw MacOnly.Error();
        public static NSRunningApplication[] GetRunningApplications(string bundleIdentifier) => throw MacOnly.Error();
        public bool Activate(NSApplicationActivationOptions options) => throw MacOnly.Error();
        public NSUrl ExecutableUrl => throw MacOnly.Error();
    }

    public class NSWorkspace : NSObject
    {
        public static NSWorkspace SharedWorkspace => throw MacOnly.Error();
        public bool OpenUrl(NSUrl url) => throw MacOnly.Error();
        public NSUrl UrlForApplication(NSUrl url) => throw MacOnly.Error();
        public NSRunningApplication LaunchApplication(NSUrl url, NSWorkspaceLaunchOptions options, NSDictionary configuration, out NSError error) =>
            throw MacOnly.Error();
    }

    public class NSEvent : NSObject
    {
        public static NSEventModifierMask CurrentModifierFlags => throw MacOnly.Error();
    }

    public class NSImage : NSObject, INSPasteboardWriting
    {
        public NSImage(NSData data) => throw MacOnly.Error();
        public NSImage(CGImage cgImage, CGSize size) => throw MacOnly.Error();
        public bool Template { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSData AsTiff() => throw MacOnly.Error();
    }

    public class NSBitmapImageRep : NSObject
    {
        public NSBitmapImageRep(NSData data) => throw MacOnly.Error();
        public NSData RepresentationUsingTypeProperties(NSBitmapImageFileType storageType, NSDictionary properties = null) => throw MacOnly.Error();
    }

    public class NSPasteboard : NSObject
    {
        public static NSPasteboard GeneralPasteboard => throw MacOnly.Error();
        public nint ClearContents() => throw MacOnly.Error();
        public bool WriteObjects(INSPasteboardWriting[] objects) => throw MacOnly.Error();
        public NSObject[] ReadObjectsForClasses(Class[] classArray, NSDictionary options) => throw MacOnly.Error();
        public bool CanReadObjectForClasses(Class[] classArray, NSDictionary options) => throw MacOnly.Error();
    }

    public class NSView : NSObject
    {
        /// <summary>
        /// Works without a native view, so the web view below can be built; RemoveFromSuperview
        /// does nothing, where AppKit detaches the view.
        /// </summary>
        public NSView() { }
        public NSView(CGRect frame) => throw MacOnly.Error();
        public CGRect Frame { get; set; }
        public bool WantsLayer { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool Hidden { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public void AddSubview(NSView view) => throw MacOnly.Error();
        public void RemoveFromSuperview() { }
    }

    public class NSImageView : NSView
    {
        public NSImageView(CGRect frame) => throw MacOnly.Error();
        public NSImage Image { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
    }

    public class NSProgressIndicator : NSView
    {
        public NSProgressIndicator(CGRect frame) => throw MacOnly.Error();
        public bool Indeterminate { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public double MinValue { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public double MaxValue { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public double DoubleValue { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSProgressIndicatorStyle Style { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
    }

    public class NSWindow : NSObject
    {
        public static NSString DidBecomeKeyNotification => throw MacOnly.Error();
        public NSWindow() { }
        /// <summary>
        /// Both handle constructors reach NSObject's handle constructor and throw; only the
        /// parameterless one makes a window, with no native window behind it.
        /// </summary>
        protected NSWindow(NativeHandle handle) : base(handle) { }
        public NSWindow(IntPtr handle) : base(handle) { }
        public static NSString DidEnterFullScreenNotification => throw MacOnly.Error();
        public static NSString DidExitFullScreenNotification => throw MacOnly.Error();
        public void ToggleFullScreen(NSObject sender) => throw MacOnly.Error();
        public bool MakeFirstResponder(NSObject responder) => throw MacOnly.Error();
        public void SelectKeyViewFollowingView(NSView view) => throw MacOnly.Error();
        public string Identifier => throw MacOnly.Error();
        public NSWindowLevel Level { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool IsOpaque { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NFloat AlphaValue { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool HasShadow { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSWindowCollectionBehavior CollectionBehavior { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public event EventHandler WillClose;
        /// <summary>
        /// Title through ContentView are plain stored values and SetContentSize only records the
        /// size; on macOS these change the native window.
        /// </summary>
        public string Title { get; set; }
        public bool IgnoresMouseEvents { get; set; }
        public NSWindowStyle StyleMask { get; set; }
        public NSView ContentView { get; set; }
        public CGSize ContentSize { get; private set; }
        public bool IsVisible { get; internal set; }
        public void SetContentSize(CGSize size) => ContentSize = size;

        /// <summary>
        /// Only a visible window, one passed to BeginSheet, raises WillClose and turns invisible;
        /// closing it again, or closing one never shown, does nothing, and no native window leaves
        /// the screen.
        /// </summary>
        public void Close()
        {
            if (!IsVisible)
            {
                return;
            }

            WillClose?.Invoke(this, EventArgs.Empty);
            IsVisible = false;
        }
    }

    public class NSMenu : NSObject
    {
        public NSMenu() { }
        public NSMenu(string title) => throw MacOnly.Error();
        public string Title { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool AutoEnablesItems { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSMenuItem[] Items => throw MacOnly.Error();
        public void AddItem(NSMenuItem item) => throw MacOnly.Error();
        public void RemoveItem(NSMenuItem item) => throw MacOnly.Error();
        public void RemoveAllItems() => throw MacOnly.Error();
        public void SetSubmenu(NSMenu menu, NSMenuItem item) => throw MacOnly.Error();
    }

    public class NSMenuItem : NSObject
    {
        public static NSMenuItem SeparatorItem => throw MacOnly.Error();
        public NSMenuItem() { }
        public NSMenuItem(string title) => throw MacOnly.Error();
        public NSMenuItem(string title, Selector selectorAction, string charCode) => throw MacOnly.Error();
        public event EventHandler Activated { add => throw MacOnly.Error(); remove => throw MacOnly.Error(); }
        public string Title { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSMenu Submenu { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool HasSubmenu => throw MacOnly.Error();
        public Selector Action { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool Enabled { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public bool Hidden { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSImage Image { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public string KeyEquivalent { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSEventModifierMask KeyEquivalentModifierMask { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public NSCellStateValue State { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
    }
}

namespace UserNotifications
{
    using Foundation;
    using ObjCRuntime;

    [Flags]
    public enum UNAuthorizationOptions : ulong
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    [Flags]
    public enum UNNotificationActionOptions : ulong
    {
        None = 0,
        AuthenticationRequired = 1,
        Destructive = 2,
        Foreground = 4
    }

    [Flags]
    public enum UNNotificationCategoryOptions : ulong
    {
        None = 0
    }

    public class UNNotificationAction : NSObject
    {
        public static UNNotificationAction FromIdentifier(string identifier, string title, UNNotificationActionOptions options) => throw MacOnly.Error();
    }

    public class UNNotificationCategory : NSObject
    {
        public static UNNotificationCategory FromIdentifier(string identifier, UNNotificationAction[] actions, string[] intentIdentifiers,
            UNNotificationCategoryOptions options) => throw MacOnly.Error();
    }

    public class UNNotificationSound : NSObject
    {
        public static UNNotificationSound Default => throw MacOnly.Error();
    }

    public class UNNotificationContent : NSObject
    {
        public NSDictionary UserInfo => throw MacOnly.Error();
    }

    public class UNMutableNotificationContent : UNNotificationContent
    {
        public string Title { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public string Subtitle { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public string Body { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public string CategoryIdentifier { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public string ThreadIdentifier { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public UNNotificationSound Sound { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public new NSDictionary UserInfo { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
    }

    public class UNNotificationTrigger : NSObject
    {
    }

    public class UNTimeIntervalNotificationTrigger : UNNotificationTrigger
    {
        public static UNTimeIntervalNotificationTrigger CreateTrigger(double timeInterval, bool repeats) => throw MacOnly.Error();
    }

    public class UNNotificationRequest : NSObject
    {
        public static UNNotificationRequest FromIdentifier(string identifier, UNNotificationContent content, UNNotificationTrigger trigger) => throw MacOnly.Error();
        public UNNotificationContent Content => throw MacOnly.Error();
    }

    public class UNNotification : NSObject
    {
        public UNNotificationRequest Request => throw MacOnly.Error();
    }

    public class UNNotificationResponse : NSObject
    {
        public UNNotification Notification => throw MacOnly.Error();
    }

    public class UNUserNotificationCenterDelegate : NSObject
    {
        /// <summary>
        /// Nothing in this stub calls it; on macOS the notification center calls it when the user
        /// responds to a notification.
        /// </summary>
        public virtual void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler) { }
    }

    public class UNUserNotificationCenter : NSObject
    {
        public static UNUserNotificationCenter Current => throw MacOnly.Error();
        public UNUserNotificationCenterDelegate Delegate { get => throw MacOnly.Error(); set => throw MacOnly.Error(); }
        public void SetNotificationCategories(NSSet<UNNotificationCategory> categories) => throw MacOnly.Error();
        public void AddNotificationRequest(UNNotificationRequest request, Action<NSError> completionHandler) => throw MacOnly.Error();
        public void RemovePendingNotificationRequests(string[] identifiers) => throw MacOnly.Error();
        public void RemoveDeliveredNotifications(string[] identifiers) => throw MacOnly.Error();
        public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler) => throw MacOnly.Error();
    }
}

namespace WebKit
{
    using CoreGraphics;
    using Foundation;

    public class WKWebViewConfiguration : NSObject
    {
        /// <summary>
        /// Each configuration gets its own new store, so separate configurations share no cookies;
        /// WebKit's default is the shared default data store.
        /// </summary>
        public WKWebsiteDataStore WebsiteDataStore { get; set; } = new();
    }

    public class WKWebsiteDataStore : NSObject
    {
        public WKHttpCookieStore HttpCookieStore { get; } = new();
    }

    /// <summary>
    /// Keeps the cookies set on it, one per name, domain and path, and then calls the completion handler.
    /// </summary>
    public class WKHttpCookieStore : NSObject
    {
        private readonly List<NSHttpCookie> _cookies = new();

        public void SetCookie(NSHttpCookie cookie, Action completionHandler)
        {
            // A cookie with the same name, domain and path replaces the earlier one, so setting it
            // twice leaves one entry; the handler runs at once on the caller's thread, whereas
            // WebKit calls it later.
            _cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path);
            _cookies.Add(cookie);
            completionHandler?.Invoke();
        }
    }

    public class WKNavigation : NSObject
    {
    }

    public class WKNavigationDelegate : NSObject
    {
        public virtual void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        /// <summary>
        /// This stub's LoadRequest never calls it, nor DidFailNavigation below, since nothing is
        /// fetched.
        /// </summary>
        public virtual void DidReceiveServerRedirectForProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        public virtual void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        public virtual void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
        }
    }

    public class WKWebView : AppKit.NSView
    {
        public WKWebView(CGRect frame, WKWebViewConfiguration configuration)
        {
            Frame = frame;
            Configuration = configuration;
        }

        public WKWebViewConfiguration Configuration { get; }

        public NSObject WeakNavigationDelegate { get; set; }

        public NSUrl Url { get; private set; }

        /// <summary>
        /// The request's address becomes the view's Url; the delegate hears the navigation start,
        /// commit and finish in that order.
        /// </summary>
        public WKNavigation LoadRequest(NSUrlRequest request)
        {
            var navigation = new WKNavigation();
            // Only a WKNavigationDelegate subclass hears the calls; WebKit would call the protocol
            // methods on any object that exports them.
            var navigationDelegate = WeakNavigationDelegate as WKNavigationDelegate;
            // Url is set first, so DidStartProvisionalNavigation already sees the new address; all
            // three calls finish before LoadRequest returns, while WebKit loads asynchronously and
            // reports each step later.
            Url = request.Url;
            navigationDelegate?.DidStartProvisionalNavigation(this, navigation);
            navigationDelegate?.DidCommitNavigation(this, navigation);
            navigationDelegate?.DidFinishNavigation(this, navigation);
            return navigation;
        }
    }
}
